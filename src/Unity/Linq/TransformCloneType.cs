namespace Unity.Linq
{
    /// <summary>
    /// WithClone()メソッドを使ってトランスフォームをクローンしようとすると、
    /// クローンの親トランスフォームタイプは
    /// このTransformCloneTypeで指定した連動タイプになります。
    /// </summary>
    public enum TransformCloneType
    {
        /// <summary>
        /// クローンの親トランスフォームは、
        /// オリジナルトランスフォームの親トランスフォームと同じ値になります。
        /// </summary>
        KeepOriginal,

        /// <summary>
        /// クローンの親トランスフォームは、
        /// オリジナルトランスフォームの親トランスフォームと動的に連動されます。
        /// </summary>
        FollowParent,

        /// <summary>
        /// クローンの親トランスフォームは、トランスフォームのrootになります。
        /// </summary>
        Origin,

        /// <summary>
        /// クローンは、親トランスフォームに何も指定しません。
        /// </summary>
        DoNothing,
    }
}
