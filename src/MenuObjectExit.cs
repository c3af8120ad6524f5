using UnityEngine;

/// <summary>
/// Quits the application when this menu item is activated.
/// </summary>
public class MenuObjectExit : MenuObject {

    protected override void Activate() {
        Application.Quit();
    }



}
