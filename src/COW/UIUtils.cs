/*
 * Static helpers shared by UI code: fitting text to a label, colouring by level, finding children
 * and setting layers in a GameObject hierarchy, rounding and clamping numbers, loading shop models
 * with a fallback, and formatting fish sizes and durations. The methods keep no state apart from
 * the four level colours. changeLabelColorByLv picks one of those colours using the same level
 * bands that changeUISpriteColorByLv uses to choose a background sprite.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using SolneZa;
using TsiU;
using COW;
using Winter;

namespace COW
{
    static class UIUtils
    {
        static Color LEVEL_COLOR_COMMON = new Color(1, 1, 1);
        static Color LEVEL_COLOR_GOOD = new Color(0.07f, 0.85f, 1f);
        static Color LEVEL_COLOR_PERPECT = new Color(1, 0.97f, 0);
        static Color LEVEL_COLOR_RARE = new Color(1, 0.56f, 0);

        /// <summary>
        /// Asks the label to wrap value within its height. When the text does not fit, the last
        /// character of the wrapped part is replaced by "...", which marks the string as cut.
        /// </summary>
        public static string WrapText(UILabel label, string value)
        {
            string rval = value;
            bool isOk = label.Wrap(value, out rval, label.height);
            if (!isOk)
            {
                rval = rval.Substring(0, rval.Length - 1);
                rval += "...";
            }
            return rval;
        }

        public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
        {
            // Passing true includes inactive objects, and the array also holds the root itself, so
            // the root can match. The first match in the array is returned, or null if there is
            // none.
            Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in ts)
            {
                if (t.gameObject.name == withName) return t.gameObject;
            }

            return null;
        }

        public static Quaternion cutFloatQuaternion(Quaternion inValue, int len)
        {
            Quaternion ret = inValue;
            //小数点后len位
            float scale = 1;
            // scale becomes 10 to the power len. With len 2, scale is 100 and 0.12345 becomes
            // Round(12.345)/100 = 0.12. A len of 0 or less leaves scale at 1, which rounds to
            // whole numbers.
            for (int i = 0; i < len; i++)
                scale *= 10;
            ret.x = Mathf.Round(inValue.x * scale) / scale;
            ret.y = Mathf.Round(inValue.y * scale) / scale;
            ret.z = Mathf.Round(inValue.z * scale) / scale;
            ret.w = Mathf.Round(inValue.w * scale) / scale;
            return ret;
        }

        /// <summary>
        /// Clamps origin to the range from min to max; max comes before min in the parameter list.
        /// For example, limitValue(12, 10, 0) returns 10.
        /// </summary>
        public static float limitValue(float origin, float max, float min)
        {
            float ret = origin;
            if (ret >= max)
            {
                ret = max;
            }
            else if (ret <= min)
            {
                ret = min;
            }
            return ret;
        }

        public static void changeLabelColorByLv(UILabel lab, int lv)
        {
            // Level bands are: up to 3 common, 4 to 7 good, 8 to 11 the third colour, and 12 and
            // above rare. Negative levels fall in the first band.
            if (lv <= 3)
            {
                lab.color = LEVEL_COLOR_COMMON;
            }
            else if (lv <= 7)
            {
                lab.color = LEVEL_COLOR_GOOD;
            }
            else if (lv <= 11)
            {
                lab.color = LEVEL_COLOR_PERPECT;
            }
            else
            {
                lab.color = LEVEL_COLOR_RARE;
            }
        }

        public static void changeUISpriteColorByLv(List<UISprite> bgs, int lv)
        {
            // For lv of 0 or more, exactly one of the four backgrounds is activated; a negative lv
            // deactivates all four. bgs must hold at least four entries.
            bgs[0].gameObject.SetActive(lv >= 0 && lv <= 3);
            bgs[1].gameObject.SetActive(lv > 3 && lv <= 7);
            bgs[2].gameObject.SetActive(lv > 7 && lv <= 11);
            bgs[3].gameObject.SetActive(lv > 11);
        }

        public static GameObject GetShopModelGameObject(SolneZa.ResourceID baseID)
        {
            // First looks for a shop variant stored at the base resource path plus "_shop". If
            // that load yields null, the base resource itself is loaded. A result that is not a
            // GameObject comes back as null.
            string path = TSingleton<ResourceManager>.instance.GetResoucePath(baseID) + "_shop";
            UnityEngine.Object obj = TSingleton<ResourceManager>.instance.GetResource(path, false, null, true);
            if (obj == null)
            {
                obj = TSingleton<ResourceManager>.instance.GetResource(baseID, false, null);
            }
            return obj as GameObject;
        }

        public static void SetLayerRecursively(GameObject obj, int newLayer)
        {
            obj.layer = newLayer;

            // Enumerating a Transform visits only its direct children, so the recursion carries
            // the layer down the whole hierarchy, inactive objects included.
            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }

        public static string GetFishSize(int fishID, int level)
        {
            Debug.Log("============fish==============" + level + "   id:" + fishID + "///" + FishingManager.instance.GetFishLength((uint)fishID, (byte)level));
            // The length is formatted to two decimals, with the unit wrapped in NGUI subscript
            // tags.
            return FishingManager.instance.GetFishLength((uint)fishID, (byte)level).ToString("f2") + "[sub]cm[/sub]";
        }

        public static string SecondToString(float second)
        {
            // Only whole hours and minutes are kept. 3725 seconds gives hour 1 and minute 2, so
            // "1h2m"; 59 seconds gives "0m".
            int hour = (int)Mathf.Floor(second / 3600);
            int minute = (int)Mathf.Floor((second - hour * 3600) / 60);
            if (hour > 0)
            {
                return hour + "h" + minute + "m";
            }
            return minute + "m";
        }
    }
}
