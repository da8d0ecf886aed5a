/*
 * Passes dictionaries of message data between two processes over .NET Remoting IPC. The listener
 * opens the "AutoUpgradeChannel" IPC channel, publishes ProcChannel as a singleton at
 * RemoteObject.rem, and routes each incoming dictionary through ProcChannel's static callback to
 * the handler it was given. The sender registers its own client channel, builds a proxy to that
 * endpoint and pushes dictionaries through it one at a time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using ClientUtils;
using Logger;

namespace NewAutoUpgrade
{
    public class ProcessMessageListener
    {
        private Action<Dictionary<String, Object>> mMessageDictionaryHandling;

        public ProcessMessageListener(Action<Dictionary<String, Object>> messageDictionaryHandling)
        {
            mMessageDictionaryHandling = messageDictionaryHandling;
            // The callback is a static member of ProcChannel, so it is set before the service is
            // published, and a later listener replaces this one's handler.
            ProcChannel.OnReceiveMessageDictionary = new ProcChannel.MessageDictionaryEventHandler(ReceiveMessageDictionary);
            IpcChannel ipcChannel = new IpcChannel("AutoUpgradeChannel");
            ChannelServices.RegisterChannel(ipcChannel, (object)ipcChannel is ISecurableChannel);
            System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProcChannel), "RemoteObject.rem", System.Runtime.Remoting.WellKnownObjectMode.Singleton);
        }

        //接收来自AutoUpgrade的消息
        public void ReceiveMessageDictionary(Dictionary<String, Object> message)
        {
            if (mMessageDictionaryHandling != null) mMessageDictionaryHandling(message);
        }
    }

    /// <summary>
    /// 向进升级器(Main程序)发送消息
    /// </summary>
    public class ProcessMessageSender
    {
        private IProcChannel mProcChannel;

        private object mSendMessageLock = new object();

        public ProcessMessageSender()
        {
            try
            {
                IpcChannel ipcChannel = new IpcChannel("ClientChannel");
                ChannelServices.RegisterChannel(ipcChannel, (object)ipcChannel is ISecurableChannel);
                // Activator.GetObject only builds a proxy, so a listener that is not running shows
                // up as an exception in SendMessage rather than here.
                mProcChannel = (IProcChannel)Activator.GetObject(typeof(IProcChannel), "ipc://AutoUpgradeChannel/RemoteObject.rem");
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error(e);
            }
        }

        /// <summary>
        /// Returns true only when the remote call completed without throwing; a missing proxy or
        /// any exception gives false after logging. The lock keeps concurrent callers from
        /// overlapping on the proxy.
        /// </summary>
        public bool SendMessage(Dictionary<String, Object> message)
        {
            bool sent = false;
            if (mProcChannel != null)
            {
                try
                {
                    lock (mSendMessageLock)
                    {
                        mProcChannel.SendMessage(message);
                        sent = true;
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error(e);
                }
            }
            else
            {
                Logger.Logger.GetLogger(this).Info("mProcChannel为空。");
            }
            return sent;
        }
    }
}
