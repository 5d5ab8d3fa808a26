/*
 * When clicked, clears the shared click flag and QR state and, outside the title screen, unsets
 * orientation, resets the game form's offscreen, redraws every form and rechecks screen rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using bririlin.unity.ui;
using form;
using main;

public class closeQRcode : MonoBehaviour, IPointerClickHandler
{

    public void OnPointerClick (PointerEventData eventData)
    {
        // closeimg's Update hides its found Image object on each frame while this flag is false.
        GameDefines.canclickbutton = false;
        Main.QRCode = false;
        if (GameDefines.nowScreen != GameDefines.SceneType.ST_TITLE)
        {
            IApplication app = IApplication.GetCurrentApp();
            AppData appData = AppData.GetInstance();
            FormManager formManager = FormManager.GetInstance();
            bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();

            app.SetOrientation(IApplication.ORIENTATION_UNSET);

            appData.frmGame_.ResetOffscreen();
            formManager.DrawAllForms();

            // The rotation check is skipped when no surface manager exists.
            if (canvas.GetSurfaceManager() != null) canvas.GetSurfaceManager().CheckScreenRotation(true);
        }
    }

    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
