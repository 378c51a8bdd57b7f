using System;
using TorreLor.Model;

namespace TorreLor.Client
{
    /// <summary>The message a click in the tray message tip points at.</summary>
    public class LocationEventArgs : EventArgs
    {
        public LocationEventArgs(string messageID, MessageType messageType, string projectTeamID, string projectID)
        {
            MessageID = messageID;
            MessageType = messageType;
            ProjectTeamID = projectTeamID;
            ProjectID = projectID;
        }

        public string MessageID { get; private set; }

        public MessageType MessageType { get; private set; }

        /// <summary>Project group (pi) id.</summary>
        public string ProjectTeamID { get; private set; }

        public string ProjectID { get; private set; }
    }
}
