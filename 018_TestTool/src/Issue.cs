/*
 * Holds an issue's numeric id and its Status object; Issues wraps a single Issue in a property,
 * and neither adds logic beyond get and set.
 */
namespace TestTool
{
    class Issue
    {
        private int _id;
        private Status _status;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public Status status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
    class Issues
    {
        private Issue _issue;
        public Issue issue
        {
            get { return _issue; }
            set { _issue = value; }
        }
    }
}
