using UnityEngine;

public class NGUITextureScrolling : MonoBehaviour
{
    public Vector2 animRate = new Vector2(1f, 0f);

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
        // Looked up every frame, so a UITexture child added later still scrolls by animRate per
        // second.
        UITexture ui = GetComponentInChildren<UITexture>();
        if (ui != null)
        {
            Rect rect = ui.uvRect;
            rect.x += animRate.x * Time.deltaTime;
            rect.y += animRate.y * Time.deltaTime;
            ui.uvRect = rect;
        }
    }
}
