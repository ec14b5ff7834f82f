/*
 * Draggable knob for the music volume: its local x, kept between XMin and XMax, maps linearly to a
 * volume from 0 to AppPrefManager.MusicDefaultVolume. Start places the knob from the stored
 * volume. Each drag frame moves the knob and pushes the new volume with false, and release pushes
 * the current volume again with true.
 */
using UnityEngine;
using TalreLin.BigNumbers.Utilities;
using Zenject;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Sound
{
    /// <summary>
    /// Bouton de déplacement du slider de la musique pour volume sonore
    /// </summary>
    public class BT_MusicOnOff : Touchable
    {
        [Inject]
        AppPrefManager appPrefManager;

        readonly float XMax = 2.1f;
        readonly float XMin = -0.8f;

        /// <summary>
        /// Clamps vol to 0..MusicDefaultVolume before mapping, so out-of-range stored values still
        /// land on the track. A volume at half the default gives -0.8 + 2.9 * 0.5 = 0.65.
        /// </summary>
        float XFromMusicVol(float vol)
        {
            vol = Mathf.Max(0, Mathf.Min(AppPrefManager.MusicDefaultVolume, vol));
            return XMin + (XMax - XMin) * vol / AppPrefManager.MusicDefaultVolume;
        }

        /// <summary>
        /// Inverse of XFromMusicVol. OnDrag clamps X first, so the result stays within
        /// 0..MusicDefaultVolume.
        /// </summary>
        float MusicVolFromX(float X)
        {
            return (X - XMin) / (XMax - XMin) * AppPrefManager.MusicDefaultVolume;
        }

        private void Start()
        {
            var localPosition = transform.localPosition;
            localPosition.x = XFromMusicVol(appPrefManager.musicVolume);
            transform.localPosition = localPosition;
        }

        public override void OnDrag()
        {
            base.OnDrag();

            Vector3 _mypos = (Camera.main.ScreenToWorldPoint(GetMyTouchPosition()));
            Vector3 vv = transform.parent.InverseTransformPoint(_mypos);

            //valeur brutes

            Vector3 localPosition = transform.localPosition;

            if (vv.x < XMin)
                vv.x = XMin;
            if (vv.x > XMax)
                vv.x = XMax;
            localPosition.x = vv.x;

            transform.localPosition = localPosition;

            appPrefManager.SetMusicVolume(MusicVolFromX(localPosition.x), false);
            SoundMgr.MusicVolumeHasChanged();
        }

        public override void OnTouchUp()
        {
            appPrefManager.SetMusicVolume(appPrefManager.musicVolume, true);
        }
    }
}
