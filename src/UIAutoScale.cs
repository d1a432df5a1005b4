using UnityEngine;
using TsiU;
 
// 自動調整 UIRoot 縮放
 
[RequireComponent(typeof(UIRoot))]
public class UIAutoScale : MonoBehaviour
{
    #region 成員變數
    // 螢幕解析寬度
    static public int SCREEN_WIDTH = 1280;

    // 螢幕解析高度
    static public int SCREEN_HEIGHT = 720;

    private int mScreenWidth;
    private int mScreenHeight;
    private UIRoot root;
    #endregion

    #region Unity 程序方法
    private void Awake()
    {
        // The statics are copied in Awake, so changing SCREEN_WIDTH or SCREEN_HEIGHT later does
        // not rescale an existing root.
        mScreenWidth = SCREEN_WIDTH;
        mScreenHeight = SCREEN_HEIGHT;
        root = GetComponent<UIRoot>();

        ScaleScreen();
    }
    #endregion

    private void ScaleScreen()
    {
        // Compares the device aspect ratio with the 1280:720 design ratio. A screen narrower than
        // that keeps the design width and grows the virtual height to match the device, so 1280 x
        // 1080/1440 gives a height of 960.
        if (((float)Screen.width / Screen.height) < ((float)SCREEN_WIDTH / SCREEN_HEIGHT))
        {
            root.fitWidth = true;
            root.fitHeight = false;

            root.manualWidth = SCREEN_WIDTH;
            root.manualHeight = SCREEN_WIDTH * Screen.height / Screen.width;
        }
        else
        {
            root.fitWidth = false;
            root.fitHeight = true;

            // On screens at least as wide as the design ratio the design height is kept and the
            // width follows the device. On 2400x1080 this gives 720 x 2400/1080 = 1600, using
            // integer division.
            root.manualWidth = SCREEN_HEIGHT * Screen.width / Screen.height;
            root.manualHeight = SCREEN_HEIGHT;
        }
    }
}
