using System.Collections.Generic;
using UnityEngine;

namespace proSmallPusher
{
    /// <summary>
    /// Plays clips from Resources on MainMono's AudioSources: music "Audio/bg" + index on m_auBG,
    /// effects "Audio/" + index on the first free of m_auFront..m_auFront9, looped effects on
    /// m_auFrontLoop. PlayerPrefs "BGSoundSwitch" and "FMouseSwitch" hold "false" when the player
    /// has turned music or effects off; a missing key counts as on.
    /// </summary>
    public class AudioHandle
    {
        MainMono Com;
        List<AudioSource> m_listFront;

        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void Init()
        {
            __Init();
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void PlayBGIndex(int index)
        {
            __PlayBGIndex(index);
        }
        /// <summary>
        /// A looped effect takes m_auFrontLoop and replaces the looped effect playing there.
        /// </summary>
        public void PlayIndex(int index, bool loop)
        {
            __PlayIndex(index, loop);
        }
        public void StopIndex(int index)
        {
            __StopIndex(index);
        }
        /// <summary>
        /// Stops every effect; the music goes on.
        /// </summary>
        public void StopAtAll()
        {
            __StopAtAll();
        }
        public void SwitchBgAudio(bool bo)
        {
            __SwitchBgAudio(bo);
        }
        public void SwitchAudio(bool bo)
        {
            __SwitchAudio(bo);
        }
        public AudioClip GetAudio(int index)
        {
            return __LoadClip("Audio/" + index);
        }

        void __Init()
        {
            m_listFront = new List<AudioSource>()
            {
                Com.m_auFront, Com.m_auFront2, Com.m_auFront3, Com.m_auFront4, Com.m_auFront5,
                Com.m_auFront6, Com.m_auFront7, Com.m_auFront8, Com.m_auFront9
            };
            // The sources start as the player left the switches.
            __SwitchBgAudio(__IsBgOn());
            __SwitchAudio(__IsAudioOn());
        }

        bool __IsBgOn()
        {
            return PlayerPrefs.GetString("BGSoundSwitch") != "false";
        }

        bool __IsAudioOn()
        {
            return PlayerPrefs.GetString("FMouseSwitch") != "false";
        }

        // Resources hands back the same clip for a path, so StopIndex finds the clip it played.
        AudioClip __LoadClip(string path)
        {
            return Resources.Load(path) as AudioClip;
        }

        void __PlayBGIndex(int index)
        {
            AudioClip clip = __LoadClip("Audio/bg" + index);
            AudioSource source = Com.m_auBG;
            if (source.clip != clip)
            {
                source.Stop();
                source.clip = clip;
            }
            source.loop = true;
            // With music off the clip is only kept, so switching music on plays it. Music that
            // already plays goes on instead of starting over.
            if (__IsBgOn())
            {
                source.mute = false;
                if (!source.isPlaying)
                {
                    source.Play();
                }
            }
        }

        void __PlayIndex(int index, bool loop)
        {
            if (!__IsAudioOn())
            {
                return;
            }
            AudioSource source = loop ? Com.m_auFrontLoop : __GetFreeFront();
            // With all nine effect sources busy the effect is left out.
            if (source == null)
            {
                return;
            }
            source.clip = GetAudio(index);
            source.loop = loop;
            // PanelSetting switches effects on by the saved value alone, so the source may still
            // be muted from before.
            source.mute = false;
            source.Play();
        }

        AudioSource __GetFreeFront()
        {
            for (int i = 0; i < m_listFront.Count; i++)
            {
                if (!m_listFront[i].isPlaying)
                {
                    return m_listFront[i];
                }
            }
            return null;
        }

        void __StopIndex(int index)
        {
            AudioClip clip = GetAudio(index);
            for (int i = 0; i < m_listFront.Count; i++)
            {
                if (m_listFront[i].clip == clip && m_listFront[i].isPlaying)
                {
                    m_listFront[i].Stop();
                }
            }
            if (Com.m_auFrontLoop.clip == clip && Com.m_auFrontLoop.isPlaying)
            {
                Com.m_auFrontLoop.Stop();
            }
        }

        void __StopAtAll()
        {
            for (int i = 0; i < m_listFront.Count; i++)
            {
                m_listFront[i].Stop();
            }
            Com.m_auFrontLoop.Stop();
        }

        void __SwitchBgAudio(bool bo)
        {
            AudioSource source = Com.m_auBG;
            source.mute = !bo;
            if (bo)
            {
                if (source.clip != null && !source.isPlaying)
                {
                    source.Play();
                }
            }
            else
            {
                source.Stop();
            }
        }

        void __SwitchAudio(bool bo)
        {
            for (int i = 0; i < m_listFront.Count; i++)
            {
                m_listFront[i].mute = !bo;
            }
            Com.m_auFrontLoop.mute = !bo;
        }

        void __RemoveAtAll()
        {
            __StopAtAll();
            Com.m_auBG.Stop();
        }
    }
}
