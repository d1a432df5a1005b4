/*
 * Formats a count of seconds as minutes and seconds; for example, 125 gives "02:05".
 */
namespace COW {
    internal class UIHudTimerViewExt : UIHudTimerView {

        public void SetTime(int time) {
            Time.text = string.Format("{0:00}:{1:00}", time / 60, time % 60);
        }
    }
}
