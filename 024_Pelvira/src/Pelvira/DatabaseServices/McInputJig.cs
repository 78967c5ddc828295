/*
 * Defines the event-argument types and the InputJig wrapper that routes interactive input. The
 * internal Fire methods build an args object, raise the matching public handler field, and pass
 * the handler's answer back: a highlight flag, a continue flag, a container, or whether anyone
 * listened. Input behaviour is kept as bits in m_emCodes, set by DashLine, ForceInputNumbers and
 * SetInputOptions. The command options are kept as a string in m_commands, which CommandBuilder
 * can build and hand over through Complete. InputResult turns an integer result code into a
 * ResultCode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Text;

using Pelvira;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
    public partial class InputEventArgs : EventArgs
    {
        protected InputJig m_Owner;
        protected Pelvira.Geometry.Point3d m_pnt;
        protected Pelvira.Geometry.Point3d m_pntRaw;
        protected double m_Value;
        protected McObjectId m_ObjectId;
        protected McObjectId m_SnapedObjectId;
        protected Pelvira.Geometry.EntityGeometry m_geom;
        /// <summary>
        /// Created together with the args, so GeomParam is non-null from construction until a
        /// caller replaces it.
        /// </summary>
        protected McGeomParam m_geomPrm = new McGeomParam();
        protected Pelvira.Geometry.Plane3d m_viewPlane;
        protected bool m_bAccept;
        protected bool m_bComputed;

        public InputEventArgs() { }
        /// <summary>
        /// Used by InputResult's value constructor. Accept starts true and Computed starts false,
        /// while the point, geometry and ids keep their default values.
        /// </summary>
        internal InputEventArgs(double val, InputJig owner)
        {
            this.m_Value = val;
            this.m_Owner = owner;
            this.m_bAccept = true;
            this.m_bComputed = false;
        }
        /// <summary>
        /// Allow user to refuse execute input event in monitor
        /// </summary>
        public bool Accept { 
            get { return m_bAccept; }
            set { m_bAccept = value; }
        }
        /// <summary>
        /// Point
        /// </summary>
        public Pelvira.Geometry.Point3d Point {
            get { return m_pnt; }
            set { m_pnt = value; }
        }
        /// <summary>
        /// The point, before adjustments
        /// </summary>
        public Pelvira.Geometry.Point3d RawPoint {
            get { return m_pntRaw; }
            set { m_pntRaw = value; }
        }
        /// <summary>
        /// value of dynamic dimension
        /// </summary>
        public double Value {
            get { return this.m_Value; }
            set { m_Value = value; }
        }
        /// <summary>
        /// The matched entity
        /// </summary>
        public McObjectId ObjectId {
            get { return m_ObjectId; }
            set { m_ObjectId = value; }
        }
        /// <summary>
        /// The snaped object id
        /// </summary>
        public McObjectId SnapedObjectId {
            get { return m_SnapedObjectId; }
            set { m_SnapedObjectId = value; }
        }
        /// <summary>
        /// information about the geometry of the over-point ksheet
        /// </summary>
        public McGeomParam GeomParam
        {
            get { return m_geomPrm; }
            set { m_geomPrm = value; }
        }

        /// <summary>
        /// current view plane
        /// </summary>
        public Pelvira.Geometry.Plane3d ViewPlane
        {
            get { return this.m_viewPlane; }
            set { m_viewPlane = value; }
        }

        /// <summary>
        /// The geometry of the entity under the mouse
        /// </summary>
        public Pelvira.Geometry.EntityGeometry Geometry
        {
            get { return m_geom; }
            set { m_geom = value; }
        }
        /// <summary>
        /// Has no setter; the value constructor sets m_bComputed to false.
        /// </summary>
        public bool Computed
        {
            get { return this.m_bComputed; }
        }
    }

    public partial class CommandEventArgs : EventArgs
    {
        protected String m_userInput;
        protected int m_command;
        protected bool m_Continue;

        /// <summary>
        /// Continue starts true, so a handler that leaves it alone makes FireCommandEvent return
        /// true. Under the default unchecked cast, command ids above int.MaxValue become negative.
        /// </summary>
        internal unsafe CommandEventArgs(char* szCommand, uint iCmd)
        {
            this.m_Continue = true;
            this.m_command = (int)iCmd;
            this.m_userInput = Module1.PtrToString(szCommand);
        }
        public int CommandID
        {
            get { return m_command; }
        }
        public string UserInput
        {
            get { return this.m_userInput; }
        }

        public bool Continue
        {
            get { return this.m_Continue; }
            set { this.m_Continue = value; }
        }
    }
    public class SelectionChangedEventArgs : EventArgs
    {
        protected McObjectId m_ObjectId;
        protected bool m_Result;

        public McObjectId ObjectId {
            get { return m_ObjectId; }
            set { m_ObjectId = value; }
        }

        public bool Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }
    }
    public partial class InputResult : InputEventArgs
    {
        /// <summary>
        /// The numeric values do not follow declaration order, and the constructors below choose a
        /// member from hres, not from these numbers.
        /// </summary>
        public enum ResultCode
        {
            Command = 4,
            Enter = 3,
            Normal = 1,
            Cancel = 2
        }
        protected ResultCode m_result;
        /// <summary>
        /// Maps the code: 0 gives Normal, 1 gives Enter, 309761 gives Command, and every other
        /// value, negative ones included, gives Cancel. For example, hres 2 yields Cancel.
        /// </summary>
        internal InputResult(double val, InputJig owner, int hres) : base(val, owner) {
            if (hres == 0)
                m_result = ResultCode.Normal;
            else if (hres == 1)
                m_result = ResultCode.Enter;
            else if (hres == 309761)
                m_result = ResultCode.Command;
            else
                m_result = ResultCode.Cancel;
        }
        /// <summary>
        /// Applies the same mapping as the value constructor after the base constructor has run
        /// with eminfo.
        /// </summary>
        internal unsafe InputResult(EM_Entity* eminfo, InputJig owner, int hres)
            : base(eminfo, owner)
        {
            if (hres == 0)
                m_result = ResultCode.Normal;
            else if (hres == 1)
                m_result = ResultCode.Enter;
            else if (hres == 309761)
                m_result = ResultCode.Command;
            else
                m_result = ResultCode.Cancel;
        }
        public ResultCode Result {
            get { return m_result; }
            set { m_result = value; }
        }
    }
    public class DynamicDimensionContainerEventArgs : EventArgs
    {
        protected McDynamicDimensionContainer m_DDC;
        internal DynamicDimensionContainerEventArgs() {
            this.m_DDC = null; 
        }
        public McDynamicDimensionContainer DynamicDimensionContainer
        {
            get { return m_DDC; }
            set { m_DDC = value; }
        }
    }
    public partial class DynamicDimensionValuesEventArgs : EventArgs
    {
        protected List<uint> m_listIDs;
        protected List<double> m_listValues;
        public List<uint> DimensionIDs {
            get { return m_listIDs; } 
        }
        public List<double> DimensionValues {
            get { return m_listValues; }
        }
    }

    public partial class InputJig : IDisposable
    {
        public enum OsnapOverrideMode
        {
            OverrideIfEmpty = 2,
            Override = 1,
            Add = 8,
            Current = 0
        }
        /// <summary>
        /// These are the flag values SetInputOptions writes into m_emCodes, and together they make
        /// up exactly the 0x1087 bits it clears first.
        /// </summary>
        [Flags]
        public enum InputReturnMode
        {
            AllowSpaces = 0x1000,
            Noneg = 4,
            NotZero = 2,
            NotNull = 1,
            Other = 0x80,
        }
        internal unsafe IEntityMonitor* m_pMonitor;
        /// <summary>
        /// ExcludeDims reads and writes the first byte of the block this points to, so it must be
        /// set before that property is used.
        /// </summary>
        internal unsafe EM_Params* m_pParams;
        internal unsafe MUniEntSink* m_pSink;
        /// <summary>
        /// Bit set of input options: 0x20 for DashLine, 0x200 for ForceInputNumbers, and the
        /// InputReturnMode bits from SetInputOptions.
        /// </summary>
        internal int m_emCodes;
        /// <summary>
        /// Option string stored by SetCommands, in the form CommandBuilder produces.
        /// </summary>
        internal string m_commands;
        /// <summary>
        /// These are public delegate fields rather than events, so a caller can assign or clear
        /// them directly; each Fire method checks for null before raising.
        /// </summary>
        public EventHandler<InputEventArgs> MouseMove;
        public EventHandler<CommandEventArgs> OnCommand;
        public EventHandler<DynamicDimensionContainerEventArgs> GetDynamicDimensionContainer;
        public EventHandler<DynamicDimensionValuesEventArgs> SetDynamicDimensionValues;
        public EventHandler<EventArgs> SwitchDynamicDimensionMode;
        public EventHandler<SelectionChangedEventArgs> SelectionAddFilter;
        public EventHandler<SelectionChangedEventArgs> SelectionRemoveFilter;

        ~InputJig()
        {
            Dispose(false);
        }

        /// <summary>
        /// Seeds Accept from the incoming highlight flag and writes the handler's choice back, so a
        /// handler can switch highlighting on or off. With no handler, the flag is left untouched.
        /// </summary>
        internal unsafe void FireMouseMove(EM_Entity* eminfo, bool* fHighlight)
        {
            if (this.MouseMove != null)
            {
                InputEventArgs args = new InputEventArgs(eminfo, this);
                args.Accept = *fHighlight;
                MouseMove(this, args);
                *fHighlight = args.Accept;
            }
        }
        /// <summary>
        /// Returns false when OnCommand has no handler; otherwise it returns Continue, which stays
        /// true unless the handler clears it.
        /// </summary>
        internal unsafe bool FireCommandEvent(char* szCommand, uint cmd)
        {
            if (this.OnCommand != null)
            {
                CommandEventArgs args = new CommandEventArgs(szCommand, cmd);
                this.OnCommand(this, args);
                return args.Continue;
            }
            return false;
        }
        /// <summary>
        /// Returns whatever container the handler stores in the args, or null when there is no
        /// handler or the handler stores none.
        /// </summary>
        internal McDynamicDimensionContainer FireGetDynamicDimensionContainer()
        {
            if (this.GetDynamicDimensionContainer != null)
            {
                DynamicDimensionContainerEventArgs args = new DynamicDimensionContainerEventArgs();
                this.GetDynamicDimensionContainer(this, args);
                return args.DynamicDimensionContainer;
            }
            return null;
        }
        /// <summary>
        /// The result reports only whether a handler was attached; nothing the handler does changes
        /// it. The id and value pointers and the count go straight to the args constructor.
        /// </summary>
        internal unsafe bool FireSetDimValues(uint* pdwIDs, double* prValues, uint dwCount)
        {
            if (this.SetDynamicDimensionValues != null)
            {
                DynamicDimensionValuesEventArgs args = new DynamicDimensionValuesEventArgs(pdwIDs, prValues, dwCount);
                this.SetDynamicDimensionValues(this, args);
                return true;
            }
            return false;
        }
        internal void FireSwitchDynamicDimensionMode()
        {
            if (this.SwitchDynamicDimensionMode != null)
            {
                EventArgs args = new EventArgs();
                this.SwitchDynamicDimensionMode(this, args);
            }
        }
        private void Destroy()
        {
            Release();
        }
        /// <summary>
        /// These overloads pass null to the one-argument forms.
        /// </summary>
        public InputResult GetPoint()
        {
            return GetPoint(null);
        }
        public InputResult GetAngle()
        {
            return GetAngle(null);
        }
        public InputResult GetDistance()
        {
            return GetDistance(null);
        }
        public string GetText(string prompt)
        {
            return GetText(prompt, false);
        }

        public unsafe bool ExcludeDims
        {
            // Treats any nonzero first byte behind m_pParams as true, and the setter writes the
            // value back as a one-byte bool.
            get { return *(byte*)m_pParams != 0; }
            set { *(bool*)m_pParams = value; }
        }
        public bool DashLine
        {
            get { return (this.m_emCodes & 0x20) > 0; }
            set 
            {
                // Clears bit 0x20 first and sets it again only for true, leaving every other bit
                // of m_emCodes as it was.
                int codes = this.m_emCodes & ~0x20;
                this.m_emCodes = codes;
                if (value) this.m_emCodes = codes | 0x20;
            }
        }
        public bool ForceInputNumbers
        {
            get { return (this.m_emCodes & 0x200) > 0; }
            set 
            {
                // Uses the same clear-then-set pattern on bit 0x200.
                int codes = this.m_emCodes & ~0x200;
                this.m_emCodes = codes;
                if (value) this.m_emCodes = codes | 0x200;
            }
        }
        public void SetInputOptions(InputReturnMode mode)
        {
            // Replaces only the 0x1087 bits, so the previous return mode is dropped while DashLine
            // and ForceInputNumbers survive. For example, codes 0x21 with mode NotNull|Noneg (5)
            // become 0x20 | 5 = 0x25.
            this.m_emCodes = (this.m_emCodes & (~0x1087)) | (int)mode;
        }
        public void SetCommands(string commands)
        {
            this.m_commands = commands;
        }
        public CommandBuilder BuildCommand()
        {
            return new CommandBuilder(this);
        }
        /// <summary>
        /// Convenience form that returns a builder with State already applied.
        /// </summary>
        public CommandBuilder BuildCommand(int defaultCmd, int currentCmd)
        {
            CommandBuilder cb = this.BuildCommand();
            cb.State(defaultCmd, currentCmd);
            return cb;
        }

        #region IDisposable Members
        /// <summary>
        /// Both branches reach Release: Dispose(true) goes through Destroy, and the finalizer path
        /// calls Release directly.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        public class CommandBuilder
        {
            internal int m_defaultCmd;
            internal int m_currentCmd;
            internal System.Text.StringBuilder m_builder;
            internal InputJig m_owner;
            /// <summary>
            /// Default and current command of -1 are what Complete writes when State was never
            /// called.
            /// </summary>
            /// <summary>A builder of options for any jig: its text (ToString) is given to InputJig.SetCommands.</summary>
            public CommandBuilder() : this(null)
            {
            }
            /// <summary>The options as SetCommands takes them: the default and current command, then the options.</summary>
            public override string ToString()
            {
                // For example, after State(1, 2) and Add(5, "Line") the text is 2;1;2;5/Line/Line;
                // and the builder itself is left unchanged.
                return String.Format("2;{0};{1};", this.m_defaultCmd, this.m_currentCmd) + this.m_builder.ToString();
            }
            internal CommandBuilder(InputJig owner){
                // Starts with -1 for both commands and an empty option list; the owner is null
                // when the builder is made through the public constructor.
                this.m_defaultCmd = -1;
                this.m_currentCmd = -1;
                this.m_builder = new StringBuilder();
                this.m_owner = owner;
            }
            /// <summary>
            /// Both parameters default to -1, so State() with no arguments resets the two commands
            /// without touching the options.
            /// </summary>
            public CommandBuilder State(int defaultCmd = -1, int currentCmd = -1)
            {
                this.m_defaultCmd = defaultCmd;
                this.m_currentCmd = currentCmd;
                return this;
            }
            /// <summary>
            /// Uses the same name for display and for the command, and ends each entry with ';' so
            /// Insert can find the entry boundaries.
            /// </summary>
            public CommandBuilder Add(int id, String Name)
            {
                this.m_builder.AppendFormat("{0}/{1}/{2};",id,Name,Name);
                return this;
            }
            public CommandBuilder Add(int id, String displayName, String Name)
            {
                this.m_builder.AppendFormat("{0}/{1}/{2};", id, displayName, Name);
                return this;
            }
            /// <summary>Puts an option at a place among those added so far (0 before the first).</summary>
            public CommandBuilder Insert(int index, int id, String displayName, String Name)
            {
                // Skips past index semicolons to find the insertion point. For example, with
                // 1/A/A;2/B/B; and index 1, the search stops just after the first ';' at position
                // 6, so the new entry goes between the two. An index beyond the count lands at the
                // end of the text, and an index of 0 or below inserts at the start.
                string text = this.m_builder.ToString();
                int pos = 0;
                for (int i = 0; i < index; i++)
                {
                    int next = text.IndexOf(';', pos);
                    if (next < 0)
                        break;
                    pos = next + 1;
                }
                this.m_builder.Insert(pos, String.Format("{0}/{1}/{2};", id, displayName, Name));
                return this;
            }
            public void Complete()
            {
                // Unlike ToString, this writes the 2;default;current; prefix into the builder
                // itself, then passes the whole text to the owner's SetCommands.
                this.m_builder.Insert(0, String.Format("2;{0};{1};", this.m_defaultCmd, this.m_currentCmd));
                this.m_owner.SetCommands(this.m_builder.ToString());
            }
            public CommandBuilder Reset()
            {
                // Empties the options and restores both commands to -1.
                this.m_builder.Length = 0;
                this.m_defaultCmd = -1;
                this.m_currentCmd = -1;
                return this;
            }
        }
        public partial class PropertyInpector
        {
        }
        public partial class AreaManager
        {
        }
    }
}
