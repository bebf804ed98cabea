using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class GameCtrl : MonoBehaviour
{
    // GameScene本体
    // Core/GameCtrl.cs

    private sealed partial class AudioClipLoader : IEnumerator<object>, IEnumerator, IDisposable
    {
        bool IEnumerator.MoveNext()
        {
            // completed is set before every normal return, so Dispose runs in the finally block
            // only when an exception escapes a step.
            bool completed = false;
            try
            {
                GameCtrl owner = Owner;
                switch (StateIndex)
                {
                    case 0:
                        // State is -1 while a step runs, so an unexpected extra MoveNext falls
                        // through to the default and returns false.
                        StateIndex = -1;
                        // A missing file ends the iteration at once, before any request is
                        // created.
                        if (!File.Exists(FilePath))
                        {
                            completed = true;
                            return false;
                        }
                        AudioType audioType = owner.GetAudioType(FilePath);
                        Request = UnityWebRequestMultimedia.GetAudioClip("file://" + FilePath, audioType);
                        StateIndex = -3;
                        // Yielding the async operation lets Unity resume this iterator once the
                        // download ends, and state 1 picks up from there.
                        CurrentValue = Request.SendWebRequest();
                        StateIndex = 1;
                        completed = true;
                        return true;
                    case 1:
                        StateIndex = -3;
                        // On a network error the clip and music length keep their old values, but
                        // the request is still released below.
                        if (!Request.isNetworkError)
                        {
                            AudioClip clip = DownloadHandlerAudioClip.GetContent(Request);
                            owner.audioSource.clip = clip;
                            // A null clip gives a length of 0, so the UI maximum is set to 0
                            // seconds.
                            playingBGMLength = clip != null ? clip.length : 0f;
                            owner.uiCtrl.SetMusicMaxTime(playingBGMLength);
                        }
                        // ReleaseRequest sets the state to -1, so any later MoveNext returns
                        // false.
                        ReleaseRequest();
                        Request = null;
                        completed = true;
                        return false;
                }
                completed = true;
                return false;
            }
            finally
            {
                if (!completed)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        private void ReleaseRequest()
        {
            StateIndex = -1;
            if (Request != null)
            {
                Request.Dispose();
            }
        }

        object IEnumerator<object>.Current
        {
            get { return CurrentValue; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return CurrentValue; }
        }
    }

    private sealed class LoseEffectIterator : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public GameCtrl Owner;

        /// <summary>
        /// A state of 0 starts with the delay, 1 skips straight to the result step, and any other
        /// value makes MoveNext return false at once.
        /// </summary>
        public LoseEffectIterator(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    // WaitForSeconds uses scaled time, so pausing via timeScale also delays the
                    // result screen.
                    current = new WaitForSeconds(4f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    PlayerCtrl.DefaultMouseMode();
                    // resultCtrl is given Init(false) before Open, and the ResultLose cue is
                    // played with 0f as its second argument.
                    Owner.resultCtrl.Init(false);
                    Owner.resultCtrl.Open();
                    Owner.noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.ResultLose, 0f);
                    return false;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }

    public enum GamePhase
    {
        Ready, ReadyOK, Pause, Escape, Play, Result, Lose, Win, OFF, ERROR
    }
}
