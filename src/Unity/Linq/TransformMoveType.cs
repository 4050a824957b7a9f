namespace Unity.Linq
{

    /// <summary>
    /// MoveToメソッドで対象を移動する際、対象の親のトランスフォームは
    /// このTransformMoveTypeで指定した移動タイプになります。
    /// 
    /// 基本的には「対象が移動する」という仕様になります。
    /// </summary>
    public enum TransformMoveType
    {
        /// <summary>
        /// トランスフォームはターゲットに移動しますが、
        /// 親は移動せず、そのままになります。
        /// </summary>
        FollowParent,

        /// <summary>
        /// 移動しつつ、Rootになる。
        /// </summary>
        Origin,


        /// <summary>
        /// 親は移動もしないし、Rootにもならず、ただ単にそのままである。
        /// つまり対象がそのままターゲットの位置に移動するだけの仕様となる。
        /// </summary>
        DoNothing,
    }
}
