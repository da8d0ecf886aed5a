/*
 * Remoting object published over IPC that forwards each received message dictionary to a static
 * handler, which ProcessMessageListener sets, because the instance receiving calls is created by
 * the remoting runtime.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace ClientUtils
{
    public class ProcChannel : MarshalByRefObject, IProcChannel
    {
        public delegate void MessageDictionaryEventHandler(Dictionary<string, object> message);

        #region IProcChannel 成员

        public static MessageDictionaryEventHandler OnReceiveMessageDictionary;
        /// <summary>
        /// Runs for each remote call; a message is dropped when no handler is set.
        /// </summary>
        public void SendMessage(Dictionary<string, object> message)
        {
            if (OnReceiveMessageDictionary != null)
            {
                OnReceiveMessageDictionary(message);
            }
        }
        #endregion
    }
}
