// Stand-in for part of the VideoOS.Platform SDK: the messages that the client and its plug-ins
// exchange through EnvironmentManager.
using System;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// Handles a message posted to the ids its filter names.
    /// </summary>
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    /// <summary>
    /// Names the message id that a receiver is given.
    /// </summary>
    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            this.MessageId = messageId;
        }

        public string MessageId { get; private set; }
    }

    /// <summary>
    /// A message: its id and the data that goes with it.
    /// </summary>
    public class Message
    {
        public Message(string messageId, object data)
        {
            this.MessageId = messageId;
            this.Data = data;
        }

        public string MessageId { get; private set; }
        public object Data { get; private set; }
    }

    /// <summary>
    /// Ids of the client's messages.
    /// </summary>
    public static class MessageId
    {
        public static class System
        {
            /// <summary>
            /// The window's mode changed; the data is the new Mode.
            /// </summary>
            public const string ModeChangedIndication = "System.ModeChangedIndication";
        }

        public static class SmartClient
        {
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
        }
    }

    /// <summary>
    /// A playback command, such as "Next" or "Goto", with the time it goes to.
    /// </summary>
    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// The times of the frame a view item shows, for the timeline.
    /// </summary>
    public class PlaybackTimeInformationData
    {
        public FQID Item { get; set; }
        public DateTime CurrentTime { get; set; }
        public DateTime NextTime { get; set; }
        public DateTime PreviousTime { get; set; }
    }
}
