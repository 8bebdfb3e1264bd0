/*
 * Builds the level-selection map backgrounds. For each region it adds a content container under
 * the scroll rect, sets up or removes the region divider's reward, and tiles background images to
 * cover the region's vertical span. Initialize reads the ids of rewards already picked up; if it
 * hasn't run, that list is null and the collected check is skipped. CreateBarrier adds a barrier
 * and makes its container taller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using General.Util;
using MazeGame.Managers;

namespace MazeGame.UI
{
    public class RegionBuilder : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect _mainScrollRect;
        [SerializeField]
        private GameObject _backgroundContentPrefab;
        [SerializeField]
        private GameObject _backgroundItemPrefab;
        [SerializeField]
        private GameObject _barrierPrefab;

        private List<string> _idsOfPickedUpRewards;

        public void Initialize()
        {
            // This may be null, and CreateRegion checks for that before calling Contains.
            _idsOfPickedUpRewards = Managers.UserDataManager.LevelSelectionRewards;
        }

        public ScrollRect GetMainScrollRect()
        {
            return _mainScrollRect;
        }

        public void CreateBarrier(Transform parent)
        {
            GameObject barrier = Instantiate(_barrierPrefab);
            // The barrier goes under parent's parent at x 0 and parent's local y, and that
            // container's height grows by the absolute y. For example, y of -400 on a 2000-high
            // container gives 2400.
            barrier.transform.SetParent(parent.parent);
            barrier.transform.localScale = Vector3.one;
            barrier.transform.localPosition = new Vector3(0, parent.localPosition.y, 0);
            barrier.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(barrier.transform.parent.GetComponent<RectTransform>().sizeDelta.x, barrier.transform.parent.GetComponent<RectTransform>().sizeDelta.y + Mathf.Abs(parent.localPosition.y));
        }

        public void CreateRegion(int indexFirstLevelOfRegion, int currentWorld, float referenceWidth, int indexCurrentRegion, float startYPosition, float endYPosition)
        {
            GameObject regionBackGroundContent = Instantiate(_backgroundContentPrefab);
            regionBackGroundContent.transform.SetParent(_mainScrollRect.content.transform);
            regionBackGroundContent.transform.localScale = Vector3.one;
            // Zero offsets make the rect exactly fill its anchor area.
            regionBackGroundContent.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            regionBackGroundContent.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

            // World 2 with a first level index of 10 gives "2-10-Region". This id is matched
            // against the picked-up list and passed to the divider.
            string idOfRegionDivider = currentWorld + "-" + indexFirstLevelOfRegion + "-Region";

            // The first region sits at the top of the screen and has its divider object destroyed.
            if (indexCurrentRegion == 0)
            {
                regionBackGroundContent.transform.position = new Vector2(0, Screen.height);
                Destroy(regionBackGroundContent.transform.GetChild(0).GetChild(0).gameObject);
            }
            else
            {
                Transform regionContent = regionBackGroundContent.transform.GetChild(0).GetChild(0);
                regionBackGroundContent.transform.position = new Vector2(0, startYPosition);
                WorldLevelDefinitionManager.RewardData rewardData = Manager<WorldLevelDefinitionManager>.Instance.GetRegionReward(currentWorld, indexFirstLevelOfRegion + 1);

                // To avoid PrefabInstantiation of a normal Victory Chest whenever GetRegionreward returns null we need to destroy the regiondivider object in question
                if (rewardData == null || (_idsOfPickedUpRewards != null && _idsOfPickedUpRewards.Contains(idOfRegionDivider)))
                {
                    Destroy(regionContent.GetChild(0).gameObject);
                    regionContent.GetComponent<BoxCollider2D>().enabled = false;
                }
                else
                    regionContent.GetComponent<LevelSelectionRegionDivider>().Initialize(rewardData, idOfRegionDivider);
            }

            float sizeInHeight = Utility.ConvertToReferenceHeight(Mathf.Abs(startYPosition - endYPosition));
            Sprite backgroundSprite = Manager<BackgroundDefinitions>.Instance.GetSpriteBasedOnRegion(indexCurrentRegion);
            Material backgroundMaterial = Manager<BackgroundDefinitions>.Instance.GetLevelSelectionMaterialBasedOnRegion(indexCurrentRegion);
            // Worked example: a 1024x2048 texture gives a ratio of 2, and a referenceWidth of 1080
            // gives itemHeight 2160. A 5000 span then needs ceil(2.31) = 3 tiles, and equal start
            // and end positions need none.
            float heightToWidthRatio = (float)backgroundSprite.texture.height / backgroundSprite.texture.width;
            float itemHeight = referenceWidth * heightToWidthRatio;
            int numBackgroundItems = Mathf.CeilToInt(sizeInHeight / itemHeight);

            for (int i = 0; i < numBackgroundItems; i++)
            {
                GameObject backgroundItem = Instantiate(_backgroundItemPrefab);
                Image backgroundImage = backgroundItem.GetComponent<Image>();
                backgroundImage.sprite = backgroundSprite;
                backgroundImage.material = backgroundMaterial;
                backgroundImage.GetComponent<RectTransform>().sizeDelta = new Vector2(referenceWidth, itemHeight);
                backgroundItem.transform.SetParent(regionBackGroundContent.transform.GetChild(0));
                // Each new tile moves to index 0, so every tile draws behind the container's other
                // children, such as the divider.
                backgroundItem.transform.SetAsFirstSibling();
                backgroundItem.transform.localScale = Vector3.one;
            }
        }
    }
}
