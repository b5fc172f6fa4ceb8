/*
 * Debug menu screen whose buttons edit the local player's sticker counts, request cheat grants of
 * cards and gear from the inventory client, open a test purchase popup for a chosen store product,
 * and toggle a saved flag for unlocking all levels. Start fills the fields, dropdown and toggle;
 * the handlers that talk to the server act only once the online session has started.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

public class InventorySceneHandler : MenuState {
    public InputField[] stickerField;
    public Dropdown purcgaseList;
    public TestPurchasePopup testPurchasePopup;
    public Toggle unlockLevelsToggle;

    /// <summary>
    /// Store product keys in the same order as the dropdown options, so a dropdown index maps
    /// straight to a key.
    /// </summary>
    List<uint> offerIds = new List<uint>();

    void Start() {
        for (int i = 0; i < stickerField.Length; ++i) {
            // Field i shows the amount of item id 215 + i; field 2, for example, reads ItemId 217.
            stickerField[i].text = "" + ClientMetaGame.MetaPlayer.inventory.GetItemAmount((ItemId)(215 + i));
        }

        purcgaseList.options.Clear();
        offerIds.Clear();
        foreach (var a in Store.Instance.products.GetProducts()) {
            if (!a.Value.IsInCategory(StoreConstants.Category.Expense)) {
                purcgaseList.options.Add(new Dropdown.OptionData(a.Value.name));
                offerIds.Add(a.Key);
            }
        }
        if (Store.Instance.products.GetProducts().Count > 0) {
            purcgaseList.captionText.text = purcgaseList.options[0].text;
        }

        testPurchasePopup.gameObject.SetActive(false);

        // The flag is stored as an int: any value above zero reads as on, and a missing key reads
        // as zero, so off.
        unlockLevelsToggle.isOn = PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS") > 0;
        unlockLevelsToggle.onValueChanged.AddListener(OnUnlockAllLevelsPressed);
    }

    public void HandleBack() {
        Pop();
    }

    public void OnGetAllCardsButtonPressed() {
        if (Online.Instance.onlineSession.HasStarted()) {
            Online.Instance.rdvInventoryClient.RequestCheatAllCards(null);
        }
    }

    public void OnGetAllGearButtonPressed() {
        if (Online.Instance.onlineSession.HasStarted()) {
            Online.Instance.rdvInventoryClient.RequestCheatAllGear();
        }
    }

    private void OnUnlockAllLevelsPressed(bool value) {
        PlayerPrefs.SetInt("UNLOCK_ALL_LEVELS", value ? 1 : 0);
    }

    public void OnUpdateStickerCountButtonPressed() {
        if (Online.Instance.onlineSession.HasStarted()) {
            for (int i = 0; i < stickerField.Length; ++i) {
                // Each field's text must parse as an integer, since int.Parse is used; the local
                // amounts are all set before the write request is sent.
                ClientMetaGame.MetaPlayer.inventory.SetItemAmount((ItemId)(215 + i), int.Parse(stickerField[i].text));
            }
            Online.Instance.rdvInventoryClient.RequestCheatWriteStickers();
        }
    }

    public void OnTestPurchaseButtonPressed() {
        if (Online.Instance.onlineSession.HasStarted()) {
            int index = purcgaseList.value;

            testPurchasePopup.gameObject.SetActive(true);
            // The dropdown index picks the matching key from offerIds, which then looks up the
            // product to show.
            testPurchasePopup.SetPurchase(Store.Instance.products.GetProducts()[offerIds[index]]);
        }
    }
}
