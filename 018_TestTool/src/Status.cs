/*
 * Describes an issue status by id, name and a closed flag; Statuses keeps such statuses in a list
 * that starts empty, so items can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace TestTool
{
    class Status
    {
        private int _id;
        private string _name;
        private Boolean _is_closed;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        public Boolean is_closed
        {
            get { return _is_closed; }
            set { _is_closed = value; }
        }
    }
    class Statuses
    {
        public List<Status> issue_statuses = new List<Status>();
    }
}
