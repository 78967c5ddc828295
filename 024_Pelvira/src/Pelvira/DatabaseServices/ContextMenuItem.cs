using System;
using System.Collections.Generic;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Represents one line of the popup menu
    /// </summary>
    public class ContextMenuItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DisplayName">Display name</param>
        /// <param name="Command">function name (or command name)</param>
        public ContextMenuItem(String DisplayName, String Command)
        {
            // New items have no id, no image (-1), are not checked and work with several objects.
            this.m_DisplayName = DisplayName;
            this.m_Command = Command;
            this.m_nID = 0;
            this.m_iBmpIndex = -1;
            this.m_bSingleObject = false;
            this.m_isChecked=false;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DisplayName">Display name</param>
        /// <param name="Command">Function name (or command name)</param>
        /// <param name="nID">command id</param>
        public ContextMenuItem(String DisplayName, String Command, int nID)
        {
            this.m_DisplayName = DisplayName;
            this.m_Command = Command;
            this.m_nID = nID;
            this.m_iBmpIndex = -1;
            this.m_bSingleObject = false;
            this.m_isChecked = false;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DisplayName">Display name</param>
        /// <param name="Command">Function name (or command name)</param>
        /// <param name="nID">command id</param>
        /// <param name="isForSingle">operates with one entity</param>
        /// <param name="isChecked">marked element</param>
        /// <param name="imageIndex">image index</param>
        public ContextMenuItem(String DisplayName, String Command, int nID, bool isForSingle, bool isChecked = false, int imageIndex = -1)
        {
            this.m_DisplayName = DisplayName;
            this.m_Command = Command;
            this.m_nID = nID;
            this.m_iBmpIndex = imageIndex;
            this.m_bSingleObject = isForSingle;
            this.m_isChecked=isChecked;
        }

        /// <summary>A line of the menu whose command works on one object or on all those selected.</summary>
        public ContextMenuItem(String DisplayName, String Command, ObjectVerb.Type verbType)
            : this(DisplayName, Command, 0, verbType == ObjectVerb.Type.OneObject)
        {
        }

        /// <summary>A line of the menu whose command works on one object (isForSingle) or on all those selected.</summary>
        public ContextMenuItem(String DisplayName, String Command, bool isForSingle)
            : this(DisplayName, Command, 0, isForSingle)
        {
        }

        public ContextMenuItem()
        {
            // The parameterless constructor leaves display name and command null.
            this.m_nID = 0;
            this.m_iBmpIndex = -1;
            this.m_bSingleObject = false;
            this.m_isChecked = false;
        }
        internal String m_DisplayName;
        internal String m_Command;
        internal int m_nID;
        internal int m_iBmpIndex;
        internal bool m_isChecked;
        internal bool m_bSingleObject;
        internal List<ContextMenuItem> m_aPopap;

        public String DisplayName{
            get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }
        public string Command
        {
            get { return m_Command; }
            set { m_Command = value; }
        }
        public int ID
        {
            get { return m_nID; }
            set { m_nID = value; }
        }
        public int ImageIndex
        {
            get { return m_iBmpIndex; }
            set { m_iBmpIndex = value; }
        }
        public bool IsChecked
        {
            get { return m_isChecked; }
            set { m_isChecked = value; }
        }
        public bool ForSingleObject
        {
            get { return m_bSingleObject; }
            set { m_bSingleObject = value; }
        }
        public List<ContextMenuItem>SubMenu{
            get { 
                // SubMenu is created on first read so callers can add to it without a null check;
                // setting null is allowed and recreates it on the next read.
                if(m_aPopap==null) m_aPopap = new List<ContextMenuItem>();
                return m_aPopap; 
            }
            set { m_aPopap = value; }
        }
    }
}
