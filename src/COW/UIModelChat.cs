/*
 * Holds the logged-in player's private chat state. Login stores the login response passed as its
 * first argument and registers OnMsgPrivateChat for private-chat TCP messages. Logout unregisters
 * that handler and drops both the response and the received messages. SendPrivateChat builds a
 * ChatMessage from the stored response and sends it through the connection manager, while incoming
 * messages accumulate in a list that GetChatMessages exposes.
 */
using SolneZa;
using message;
using System;
using System.Collections.Generic;
using System.Linq;
using TsiU;
using UnityEngine;

namespace COW
{
	public class UIModelChat : UIBaseModel
	{
        public enum EChatChannelType
        {
            None = 0,
            Private,
        }
        private HTTP_LoginRes m_LoginRes;
        private List<ChatMessage> m_ReceivedPrivateChat = new List<ChatMessage>();

        public UIModelChat()
        {
        }

        public override uint GetModelType()
        {
            return (uint)UIModelId.Chat;
        }

        public override void Login(params object[] data)
        {
            base.Login();

            // data[0] must be an HTTP_LoginRes; the cast throws on any other type, and indexing
            // throws on an empty array.
            m_LoginRes = (HTTP_LoginRes)data[0];

            SingletonModule<ServiceConnectionManager>.instance.Client.RegisterHandler<ChatMessage>(
                (uint)ServiceMessageTypeTCP.PrivateChat, OnMsgPrivateChat);
            // Clearing here means messages from a previous session never survive a new login.
            m_ReceivedPrivateChat.Clear();
        }

        public override void Logout(params object[] data)
        {
            base.Logout(data);

            SingletonModule<ServiceConnectionManager>.instance.Client.UnregisterHandler<ChatMessage>(
                (uint)ServiceMessageTypeTCP.PrivateChat, OnMsgPrivateChat);
            m_ReceivedPrivateChat.Clear();

            m_LoginRes = null;
        }

        public void SendTest()
        {
            if(null == m_LoginRes)
            {
                Debug.LogError("SendTest1 fail, loginRes is null");
                return;
            }
            SendPrivateChat(m_LoginRes.account_id, "hello chat");
        }

        public void SendPrivateChat(ulong userId, string content)
        {
            // Without a stored login response the message cannot carry a sender, so nothing is
            // sent.
            var loginInfo = m_LoginRes;
            if(null != loginInfo)
            {
                if(userId == loginInfo.account_id)
                {
                    Debugger.Log("cannot send private chat to self " + userId);
                    return;
                }

                ChatMessage msg = new ChatMessage();
                msg.channel_type = (int)EChatChannelType.Private;
                // DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 yields whole
                // seconds.
                msg.timestamp = (uint)(DateTime.Now.Ticks / 10000000);
                msg.receiver_id = userId;
                msg.sender_id = loginInfo.account_id;
                msg.sender_name = loginInfo.nickname;
                msg.content = content;

                SingletonModule<ServiceConnectionManager>.instance.SendMessage(ServiceMessageTypeTCP.PrivateChat, msg);
            }
            else
            {
                Debugger.Log("cannot send private chat before login");
            }
        }

        private void OnMsgPrivateChat(ChatMessage chat)
        {
            Debugger.LogError("OnMsgPrivateChat() from: " + chat.sender_name);
            m_ReceivedPrivateChat.Add(chat);
        }

        /// <summary>
        /// Returns the live list, not a copy; callers see later additions, and the next Login or
        /// Logout clears it.
        /// </summary>
        public List<ChatMessage> GetChatMessages()
        {
            return m_ReceivedPrivateChat;
        }
	};

}
