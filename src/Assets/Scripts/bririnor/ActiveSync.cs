/*
 * When this component is enabled it sets every list entry active if positive is true, inactive
 * otherwise; disabling applies the opposite. A static list shared by all instances lets each
 * instance act only once per frame, so an enable and disable in the same frame apply only the
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bririnor
{
    /// <summary>
    /// 用于子物体显示时、物体Active属性同步变更。
    /// </summary>
    public class ActiveSync : MonoBehaviour
    {
        private static int frame;
        private static List<ActiveSync> gameobjects = new List<ActiveSync>();

        public bool positive = true;
        public GameObject[] list;

        private void OnEnable()
        {
            // The first callback of a new frame clears the shared list; null entries are skipped
            // by setActive.
            if (frame != Time.frameCount) { gameobjects.Clear(); frame = Time.frameCount; }
            if (gameobjects.Contains(this)) return;
            gameobjects.Add(this);

            foreach (var tmp in list)
                setActive(tmp, positive);
        }

        private void OnDisable()
        {
            if (frame != Time.frameCount) { gameobjects.Clear(); frame = Time.frameCount; }
            if (gameobjects.Contains(this)) return;
            gameobjects.Add(this);

            foreach (var tmp in list)
                setActive(tmp, !positive);
        }

        private static void setActive(GameObject gObj, bool value)
        {
            if (gObj == null) return;

            if (value)
                gObj.SetActive(true);
            else
                gObj.SetActive(false);
        }
    }
}
