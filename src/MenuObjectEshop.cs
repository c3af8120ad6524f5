using UnityEngine;

/// <summary>
/// Opens the Steam overlay at the store page for StoreAppId when activated.
/// </summary>
public class MenuObjectEshop : MenuObject {

    private const uint StoreAppId = 0u;

    protected override void Activate() {
        Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(StoreAppId), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }
}
