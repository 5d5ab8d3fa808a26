using UnityEngine;

public class closeimg : MonoBehaviour
{
    public GameObject qrImg;

    // Start is called before the first frame update
    void Start()
    {
        qrImg = GameObject.Find("Image");
        GameDefines.canclickbutton = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The image is shown only while this flag is set, rechecked every frame.
        if (GameDefines.canclickbutton)
        {
            qrImg.SetActive(true);
        }
        else
        {
            qrImg.SetActive(false);
        }
    }
}
