/*
 * Keeps the equipped-character panel in step with G.PlayerDataInfo by polling it each frame:
 * Update compares the cached IDs and level with the player data and touches the UI only when they
 * differ. A new character restarts SetCharSpine, which waits for the character spine bundle before
 * swapping the skeleton. Treasure slots load their icons from the treasure icon bundle.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MainEquipedSettingScript : MonoBehaviour
{

    [SerializeField] SkeletonGraphic charSpine;
    [SerializeField] Text charLevelText;
    [SerializeField] Image charLevelGauge;
    [SerializeField] List<Image> equipTreaureList;

    /// <summary>
    /// -1 marks an empty slot; the array is sized in Start, before Update indexes it alongside
    /// EquipedTreasureIDArray and equipTreaureList.
    /// </summary>
    int[] equipedTreasureArray;
    int selectedCharID = -1;
    int selectedCharLev = -1;

    // Use this for initialization
    void Start()
    {
        equipedTreasureArray = new int[G.PlayerDataInfo.EquipedTreasureIDArray.Length];
        for (int i = 0; i < equipedTreasureArray.Length; i++)
        {
            equipedTreasureArray[i] = -1;
        }

        PlaySetAnimation();
    }

    // Update is called once per frame
    void Update()
    {
        if (selectedCharID != G.PlayerDataInfo.EquipedCharID)
        {
            selectedCharID = G.PlayerDataInfo.EquipedCharID;
            // Cancels any SetCharSpine still waiting for the bundle, so an earlier character
            // cannot finish loading after the newer one.
            StopAllCoroutines();
            if (selectedCharID != -1)
                StartCoroutine(SetCharSpine());
        }

        if (G.PlayerDataInfo.EquipedCharID != -1 && selectedCharLev !=
            (int)Character.Table[G.PlayerDataInfo.EquipedCharID].GetCharLevel())
        {
            selectedCharLev = (int)Character.Table[G.PlayerDataInfo.EquipedCharID].GetCharLevel();
            charLevelText.text = string.Format("<size=24>Lv.</size> {0}", Character.Table[G.PlayerDataInfo.EquipedCharID].GetCharLevel());

            // Both operands are cast to float to avoid integer division; level 3 of MaxLevel 10
            // gives 0.3, where integer division would give 0.
            charLevelGauge.fillAmount = (float)(int)Character.Table[G.PlayerDataInfo.EquipedCharID].GetCharLevel() / (float)Character.Table[G.PlayerDataInfo.EquipedCharID].MaxLevel;
        }

        for (int i = 0; i < equipedTreasureArray.Length; i++)
        {
            if (equipedTreasureArray[i] != G.PlayerDataInfo.EquipedTreasureIDArray[i])
            {
                equipedTreasureArray[i] = G.PlayerDataInfo.EquipedTreasureIDArray[i];

                // -1 hides the slot image; any other ID enables it and loads the sprite named
                // after the treasure's file name without its extension.
                if (G.PlayerDataInfo.EquipedTreasureIDArray[i] == -1)
                {
                    equipTreaureList[i].enabled = false;
                }
                else
                {
                    equipTreaureList[i].enabled = true;
                    equipTreaureList[i].sprite =
                        AssetBundleManager.LoadSpriteFromAssetBundle(
                        AssetBundleManager.AssetBundle_Key_of_Treasure_Icon,
                        Path.GetFileNameWithoutExtension(TreasureData.Table[G.PlayerDataInfo.EquipedTreasureIDArray[i]].Filename));
                }
            }
        }

    }

    IEnumerator SetCharSpine()
    {
        while (!AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine))
        {
            yield return null;
        }

        charSpine.Clear();
        charSpine.skeletonDataAsset =
            AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine).Bundle
            .LoadAsset<SkeletonDataAsset>(string.Format("{0}_SkeletonData",
            Character.Table[G.PlayerDataInfo.EquipedCharID].Filename));

        // Initialize(true) rebuilds the graphic from the newly assigned skeleton data, starting on
        // the animation named "animation"; clipping and masking are then recalculated for the new
        // mesh.
        charSpine.startingAnimation = "animation";
        charSpine.Initialize(true);
        charSpine.RecalculateClipping();
        charSpine.RecalculateMasking();
    }

    public void PlaySetAnimation()
    {
        GetComponent<Animation>().Play();
    }

}
