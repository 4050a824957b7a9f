using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.SortAndFilter;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Common
{
    public class ValueSortKey : SortKey<int>
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileNewer; } }
        public override string Name { get { return "value"; } }
        protected override bool DefaultReverseOrder { get { return false; } }
        protected override int CompareNormalOrder(int t1, int t2) { return t1 - t2; }
    }

    public class OddFirstSortKey : SortKey<int>
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileName; } }
        public override string Name { get { return "odd first"; } }
        protected override bool DefaultReverseOrder { get { return true; } }
        protected override int CompareNormalOrder(int t1, int t2) { return (t1 % 2) - (t2 % 2); }
    }

    public class NumberSortKeys : PreservedSortKeys<int, SortKey<int>>
    {
        public NumberSortKeys(UIUsingSortAndFilter uiId) : base(uiId)
        {
        }

        protected override void CreateDefaultSortKeyList()
        {
            AddDefaultSortKey(new ValueSortKey());
            AddDefaultSortKey(new OddFirstSortKey());
        }

        protected override void SetFirstSettings(UIUsingSortAndFilter uiId)
        {
            AddCurrentSortKey(SortKeyEnum.ClientTileNewer, false);
        }
    }

    [Collection("Engine")]
    public class SortKeysTests
    {
        private const UIUsingSortAndFilter Screen = (UIUsingSortAndFilter)9901;

        /// <summary>
        /// Local storage lives in the singletons' scene, which the start loads.
        /// </summary>
        public SortKeysTests()
        {
            var path = ScenePath.IndependentSingletonMonoBehaviours;
            if (!path.GetScene().isLoaded)
            {
                SceneManager.LoadSceneAsync(path.sceneName, LoadSceneMode.Additive);
                for (var i = 0; i < 10 && !path.GetScene().isLoaded; i++)
                {
                    PlayerLoopRunner.RunFrame();
                }
            }
        }

        private static List<int> Sort(NumberSortKeys sortKeys)
        {
            return new[] { 4, 3, 1, 2 }.OrderBy(n => n, sortKeys).ToList();
        }

        [Fact]
        public void TheTopKeySortsFirstAndTheSavedKeysComeBackForTheScreen()
        {
            SortKeyStorage.Instance.SaveSortKeySettings((int)Screen, new List<SortKeyData>());
            var sortKeys = new NumberSortKeys(Screen);
            Assert.Equal(new[] { 1, 2, 3, 4 }, Sort(sortKeys));

            sortKeys.MoveToTop(SortKeyEnum.ClientTileName);
            Assert.Equal(SortKeyEnum.ClientTileName, sortKeys.TopSortKey.Id);
            Assert.Equal(new[] { 1, 3, 2, 4 }, Sort(sortKeys));

            sortKeys.ChangeReverseOrder();
            Assert.Equal(new[] { 2, 4, 1, 3 }, Sort(sortKeys));

            sortKeys.ConfirmChanges();
            var restored = new NumberSortKeys(Screen);
            Assert.Equal(SortKeyEnum.ClientTileName, restored.TopSortKey.Id);
            Assert.Equal(new[] { 2, 4, 1, 3 }, Sort(restored));
        }

        [Fact]
        public void CancellingTheMenuPutsTheKeysBack()
        {
            SortKeyStorage.Instance.SaveSortKeySettings((int)Screen + 1, new List<SortKeyData>());
            var sortKeys = new NumberSortKeys(Screen + 1);
            sortKeys.SaveCurrentStatusToRestore();
            sortKeys.MoveToTop(SortKeyEnum.ClientTileName, false);
            sortKeys.ChangeReverseOrder();

            sortKeys.RestoreStatus();
            Assert.Equal(SortKeyEnum.ClientTileNewer, sortKeys.TopSortKey.Id);
            Assert.False(sortKeys.TopSortKey.ReverseOrder);
            Assert.Equal(new[] { 1, 2, 3, 4 }, Sort(sortKeys));
        }
    }
}
