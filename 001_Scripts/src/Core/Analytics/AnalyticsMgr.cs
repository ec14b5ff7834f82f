/*
 * Tracks the open menu page and the current level, and reports them as custom events through the
 * GamingStatsMgr singleton, timed with Time.time. Entering a page closes the previous page and
 * fails any unfinished level, and entering a level fails the previous one. Winning or failing
 * clears the level, so each level is reported once. Pause and UnPause shift the stored start times
 * so paused time is left out of durations.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using VALROVIA;
using VALROVIA.Helper;

namespace TalreLin.BigNumbers.Analytics
{
    public class AnalyticsMgr
    {
        /// <summary>
        /// An empty page or level name means nothing is open, and the Leave, Win and Fail methods
        /// then return early.
        /// </summary>
        private string m_CurrentMenuPage = "";
        private string m_CurrentFirstEntryFlag = "";
        private string m_CurrentGameName = "";
        private string m_CurrentChapterName = "";
        private string m_CurrentLevelName = "";
        private float m_MenuPageStartTime = -1.0f;
        private float m_LevelStartTime = 0f;
        private float m_PauseStartTime = -1f;

        /// <summary>
        /// GamingStatsMgr reads this only when it first creates its singleton; in the editor, true
        /// adds the console-logging DummyStatisticsService.
        /// </summary>
        public bool m_ShowDummyAnalytics = false;

        #region handling time
        public void Pause()
        {
            m_PauseStartTime = Time.time;
        }
        public void UnPause()
        {
            // Example: a page opened at 8 s, paused at 10 s and resumed at 14 s now counts from 12
            // s. The clamps keep a start time from moving past now, as happens when UnPause runs
            // with the pause start still at -1.
            m_MenuPageStartTime += Time.time - m_PauseStartTime;

            if (m_MenuPageStartTime > Time.time)
                m_MenuPageStartTime = Time.time;

            m_LevelStartTime += Time.time - m_PauseStartTime;

            if (m_LevelStartTime > Time.time)
                m_LevelStartTime = Time.time;
        }
        #endregion
        #region internal Functions
        private string FirstEntryFlag(string MenuPageName, bool AskForFirstEntry)
        {
            // MenuPageName is unused, so the prefix depends only on AskForFirstEntry.
            if (!AskForFirstEntry)
                return "";

            return "FirstEntry:";
        }

        public void UseAButton(string ButtonName)
        {
            string SceneName = SceneManager.GetActiveScene().name;
            GamingStatsMgr.GetInstance().LogCustom(SceneName + ":ButtonUse:" + ButtonName, "Design");
        }
        public void LeaveMenuPage()
        {
            if (m_CurrentMenuPage == "")
                return;

            float TimeElapsed = Time.time - m_MenuPageStartTime;
            string SceneName = SceneManager.GetActiveScene().name;

            // The scene name is read at leave time, so it names the scene active now. Example:
            // FirstEntry:Menu:MenuQuit:Options, with the seconds spent on the page.
            GamingStatsMgr.GetInstance().LogCustomValue(m_CurrentFirstEntryFlag + SceneName + ":MenuQuit:" + m_CurrentMenuPage, "Design", TimeElapsed);

            m_CurrentMenuPage = "";
            m_CurrentFirstEntryFlag = "";
        }
        public void EnterMenuPage(string MenuPageName, bool AskForFirstEntry = false)
        {
            LeaveMenuPage();
            // Opening a page while a level is running reports that level as failed.
            FailCurrentLevel();

            m_CurrentMenuPage = MenuPageName;
            m_CurrentFirstEntryFlag = FirstEntryFlag(MenuPageName, AskForFirstEntry);
            m_MenuPageStartTime = Time.time;

            string SceneName = SceneManager.GetActiveScene().name;
            GamingStatsMgr.GetInstance().LogCustom(m_CurrentFirstEntryFlag + SceneName + ":MenuEnter:" + m_CurrentMenuPage, "Design");
        }
        #endregion
        #region Game Specific Functions
        #region this function records the start and end of a level
        public void EnterALevel(string GameName, string ChapterName, string LevelName)
        {
            FailCurrentLevel();

            m_CurrentGameName = GameName;
            m_CurrentChapterName = ChapterName;
            m_CurrentLevelName = LevelName;
            m_LevelStartTime = Time.time;

            // Example: ("Puzzle", "Ch1", "L3") gives Puzzle:Ch1:L3 under ProgressionStart, and the
            // later win or fail event reuses this name.
            string EventName = GameName + ":" + ChapterName + ":" + LevelName;
            GamingStatsMgr.GetInstance().LogCustom(EventName, "ProgressionStart");
        }
        public void WinCurrentLevel()
        {
            if (m_CurrentLevelName == "")
                return;
            float TimeElapsed = Time.time - m_LevelStartTime;

            string EventName = m_CurrentGameName + ":" + m_CurrentChapterName + ":" + m_CurrentLevelName;
            GamingStatsMgr.GetInstance().LogCustomValue(EventName, "ProgressionComplete", TimeElapsed);

            m_CurrentGameName = "";
            m_CurrentChapterName = "";
            m_CurrentLevelName = "";
        }
        public void FailCurrentLevel()
        {
            if (m_CurrentLevelName == "")
                return;
            float TimeElapsed = Time.time - m_LevelStartTime;

            string EventName = m_CurrentGameName + ":" + m_CurrentChapterName + ":" + m_CurrentLevelName;
            GamingStatsMgr.GetInstance().LogCustomValue(EventName, "ProgressionFail", TimeElapsed);

            m_CurrentGameName = "";
            m_CurrentChapterName = "";
            m_CurrentLevelName = "";
        }
        #endregion
        public void StartGame()
        {
            m_LevelStartTime = Time.time;
        }
        public void AchieveStar(int constellation, int star)
        {
            // Indices arrive zero-based and are reported one-based, so (0, 2) gives Diamond:C1:D3.
            // Each star measures the time since StartGame or the previous star, then restarts the
            // timer.
            ++constellation;
            ++star;

            float TimeElapsed = Time.time - m_LevelStartTime;
            m_LevelStartTime = Time.time;
            string EventName = "Diamond:C" + constellation.ToString() + ":D" + star.ToString();            
      	    GamingStatsMgr.GetInstance().LogCustomValue(EventName, "ProgressionComplete", TimeElapsed);
        }
		
        #endregion
    }
}
