using UnityEngine;

using BranoRix.Utilities;


public class OldHardwareDeactivator : MonoBehaviour {

    /* START FUNCTION */
    private void Start() {

        /* IF THE HARDWARDE IS MARKED AS TOO OLD, DEACTIVE THIS GAMEOBJECT */
        if (HardwareUtilities.IsDeviceOldPieceOfJunk()) {
            // SetActive(false) also disables every component and child of this object.
            this.gameObject.SetActive(false);
        }
    }
}
