/*
 * Registers an IPC channel named ChangeInputLanguageChannel and publishes ProcChannel as a
 * singleton at RemoteObject.rem, then routes every message arriving there to the handler given to
 * the constructor. The routing hook is a single static field, so a later listener replaces an
 * earlier one's handler. Registering the same channel name twice in one process is rejected by the
 * remoting runtime, so one listener per process is expected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace ClientUtils
{
    public class ProcessMessageListener
    {
        Action<Dictionary<string, object>> mMessageDictionaryHandling = null;
        public ProcessMessageListener(Action<Dictionary<string, object>> messageDictionaryHandling)
        {
            this.mMessageDictionaryHandling = messageDictionaryHandling;

            // Set before the channel opens, so no arriving message finds the hook empty.
            ProcChannel.OnReceiveMessageDictionary = ReceiveMessageDictionary;

            // 广播
            IpcChannel ipcChannel = new IpcChannel("ChangeInputLanguageChannel");
            // Passing true asks the remoting runtime to secure the channel.
            ChannelServices.RegisterChannel(ipcChannel, true);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProcChannel), "RemoteObject.rem", WellKnownObjectMode.Singleton);
        }

        public void ReceiveMessageDictionary(Dictionary<string, object> message)
        {
            if (this.mMessageDictionaryHandling != null)
            {
                this.mMessageDictionaryHandling(message);
            }
        }
    }
}
