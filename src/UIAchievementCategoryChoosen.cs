/*
 * Category toggle group that also labels each category with a percentage.
 */
using UnityEngine;

public class UIAchievementCategoryChoosen : UIGeneralChoosen 
{
    public UILabel[] percentLabel;
    public void setPercentValue(float[] values)
    {
        for(int i=0;i<percentLabel.Length;i++)
        {
            // Truncates, so 0.456 shows as 45%; values needs an entry for each label.
            int val = (int)(values[i] * 100);
            percentLabel[i].text = val.ToString()+"%";
        }
    }
	
}
