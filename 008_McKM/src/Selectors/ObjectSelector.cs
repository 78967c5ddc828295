/*
 * Runs one entity pick through an input jig. It raises MouseMove for hovered entities of the
 * chosen geometry types and raises Select once for the picked entity and point. Start creates the
 * jig with a finish keyword, then prompts until it gets a pick, Enter or a keyword, and disposes
 * the jig whichever way the loop is left. Stop terminates the jig only while Start holds one, and
 * Start calls Stop itself on Enter or a keyword.
 */
using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM.Selectors
{
    internal class ObjectSelector
    {
        
        /// <summary>
        /// Set only while Start runs, so Stop can reach the active jig from an event handler.
        /// </summary>
        private InputJig _jig;

        public event EventHandler<SelectedItemsEventArgs> Select;

        public event EventHandler<SelectedItemsEventArgs> MouseMove;

        public ObjectSelector()
        {
            GeometryType = EntityGeomType.kAllEntities;
        }

        /// <summary>
        /// Passed to GetEntity as a uint and also used as a bit mask in OnMouseMove.
        /// </summary>
        public EntityGeomType GeometryType { get; set; }

        public string Title { get; set; }

        public void Start()
        {
            try
            {
                _jig = CreateInputJig(OnMouseMove);
                InputResult result;
                // Any result other than a pick, Enter or the finish keyword prompts again.
                do
                {
                    result = _jig.GetEntity(Title, (uint)GeometryType);
                    if (result.Result == InputResult.ResultCode.Normal)
                    {   
                        // Select fires once with the entity id and picked point, then the loop
                        // ends.
                        OnSelect(result.ObjectId, result.Point);
                        break;
                    }
                    else if (result.Result == InputResult.ResultCode.Enter || result.Result == InputResult.ResultCode.Command)
                    {
                        // Enter or a keyword terminates the jig before the loop is left, and
                        // Select is not raised.
                        Stop();
                        break;
                    }
                }
                while (result.Result != InputResult.ResultCode.Normal);             
            }
            finally
            {
                // Clearing the field after disposal makes any later Stop call do nothing.
                _jig.Dispose();
                _jig = null;
            }
        }

        public void Stop()
        {
            if (_jig != null)
            {
                _jig.Terminate();
            }
        }

        protected virtual void OnSelect(McObjectId faceId, Point3d point)
        {
            if (Select != null)
            {
                Select(this, new SelectedItemsEventArgs(faceId, point));
            }
        }

        protected virtual void OnMouseMove(object sender, InputEventArgs e)
        {
            // Hover events fire only when the geometry type is among the allowed types. With the
            // default kAll, every geometry type passes.
            if (MouseMove != null && (e.Geometry.GeometryType & GeometryType) != 0)
            {
                MouseMove(this, new SelectedItemsEventArgs(e.ObjectId, e.Point));
            }
        }
        
        /// <summary>
        /// Start checks only the result code, so any keyword reply is handled the same way as this
        /// one.
        /// </summary>
        private const int FinishCommandId = 1000;

        private static InputJig CreateInputJig(EventHandler<InputEventArgs> mouseMove)
        {
            if (mouseMove == null)
            {
                throw new ArgumentNullException(Util.GetNameOf(() => mouseMove));
            }

            // The handler is attached before the first GetEntity, so hover events reach
            // OnMouseMove from the start of the prompt.
            var jig = new InputJig { AutoHighlight = true, For3d = true};
            jig.MouseMove += mouseMove;
            jig.BuildCommand(1, 1)
               .Add(FinishCommandId, "Закончить", "finish")
               .Complete();

            return jig;
        }
        
        /// <summary>
        /// FaceId holds whichever entity id was picked or hovered.
        /// </summary>
        public class SelectedItemsEventArgs : EventArgs
        {
            public SelectedItemsEventArgs(McObjectId faceId, Point3d point)
            {
                FaceId = faceId;
                Point = point;
            }

            public McObjectId FaceId { get; private set; }

            public Point3d Point { get; private set; }
        }
    }
}
