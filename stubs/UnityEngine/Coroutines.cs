// Plain stand-in for the Unity engine: coroutines, WaitForSeconds, and WWW/WWWForm (a real HTTP POST).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    /// <summary>What a coroutine may yield to wait.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running routine of a MonoBehaviour. It resumes after Update each frame: after a null, the next frame;
    /// after WaitForSeconds, once that time has passed; after a WWW, once the answer is in; after an
    /// IEnumerator or a Coroutine, once that has ended. It stops when its object is inactive or destroyed.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_ResumeFrame;
        double m_ResumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            m_Stack.Push(routine);
        }

        internal bool ready
        {
            get
            {
                if (Time.frameCount < m_ResumeFrame)
                    return false;
                WWW www = m_Wait as WWW;
                if (www != null)
                    return www.isDone;
                Coroutine other = m_Wait as Coroutine;
                if (other != null)
                    return other.done;
                return Time.timeAsDouble + 1e-5 >= m_ResumeTime;
            }
        }

        /// <summary>Runs the routine to its next wait (or its end).</summary>
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    done = m_Stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_ResumeFrame = Time.frameCount + 1;
                WaitForSeconds seconds = current as WaitForSeconds;
                m_ResumeTime = seconds != null ? Time.timeAsDouble + seconds.seconds : 0;
                return;
            }
        }
    }

    /// <summary>The fields of a form POSTed by WWW.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>An HTTP POST of a form, started at once; a coroutine that yields it resumes when the answer is in.</summary>
    public class WWW : YieldInstruction, IDisposable
    {
        static readonly HttpClient Client = new HttpClient();
        static int s_InFlight;
        volatile bool m_Done;
        string m_Text = "";
        string m_Error;

        public WWW(string url, WWWForm form)
        {
            System.Threading.Interlocked.Increment(ref s_InFlight);
            Post(url, form);
        }

        /// <summary>Stand-in API: the requests still waiting for their answer (the host steps frames until none is).</summary>
        public static int inFlight { get { return s_InFlight; } }

        async void Post(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage response = await Client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
                {
                    m_Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
            System.Threading.Interlocked.Decrement(ref s_InFlight);
        }

        internal bool isDone { get { return m_Done; } }

        /// <summary>The answer's body ("" until it is in).</summary>
        public string text { get { return m_Done ? m_Text : ""; } }

        /// <summary>Null on success, else what went wrong.</summary>
        public string error { get { return m_Done ? m_Error : null; } }

        /// <summary>Releases the request, as Unity's WWW does (the stand-in holds nothing once the answer is in).</summary>
        public void Dispose()
        {
        }
    }
}
