/*
 * Enumerator a coroutine can yield to wait until Time.time passes a deadline set at construction.
 * Because Time.time follows timeScale, pausing the game lengthens the wait.
 */
using System.Collections;
using UnityEngine;

namespace XiaWorld
{
    //协程里等待游戏时间(受timeScale影响)若干秒
    public class KWaitForSeconds : IEnumerator
    {
        private float m_fSeconds;
        private float m_fEnd;

        public KWaitForSeconds(float seconds)
        {
            m_fSeconds = seconds;
            m_fEnd = Time.time + seconds;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return Time.time < m_fEnd;
        }

        public void Reset()
        {
            // Reset restarts the whole wait from the current time.
            m_fEnd = Time.time + m_fSeconds;
        }
    }
}
