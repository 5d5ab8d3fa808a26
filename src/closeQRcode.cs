using UnityEngine;
using UnityEngine.EventSystems;
using bririlin.unity.ui;
using form;
using main;

public class closeQRcode : MonoBehaviour, IPointerClickHandler
{

    public void OnPointerClick (PointerEventData eventData)
    {
        GameDefines.canclickbutton = false;
        Main.QRCode = false;
        if (GameDefines.nowScreen != GameDefines.SceneType.ST_TITLE)
        {
            IApplication app = IApplication.GetCurrentApp();
            AppData appdata_ = AppData.GetInstance();
            FormManager fmanager_ = FormManager.GetInstance();
            bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();

            app.SetOrientation(IApplication.ORIENTATION_UNSET);

            appdata_.frmGame_.ResetOffscreen();
            fmanager_.DrawAllForms();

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
