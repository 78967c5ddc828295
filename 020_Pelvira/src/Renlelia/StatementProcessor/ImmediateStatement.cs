namespace Renlelia.StatementProcessor {
	/// <summary>
	/// Constant leaf of an expression: it returns the stored value and never reads the context.
	/// </summary>
	public sealed class ImmediateStatement : Statement	{
        //Fields
        private bool isConst;
        
        //Properties

        /// <summary>
        /// Property indicating is this operator constantly determined
        /// </summary>
        protected override bool IsConst{
            // Always true for this statement; setting it throws.
            get { return this.isConst; }
            set { throw new System.InvalidOperationException(); }
        }

		public ImmediateStatement(object value) {
            this.Value = value;
			this.isConst = true;
		}

        /// <summary>
        /// Method performing evaluation of immediate value
        /// </summary>
		public override Object Process(Context context) {
			return new Object(this.Value);
		}

        /// <summary>
        /// Both Code and ToString format the stored value, so a null value throws when either is
        /// read.
        /// </summary>
        public override string Code {
            get { return this.Value.ToString(); }
            protected set { throw new System.FieldAccessException(); }
        }

		public override string ToString()
		{
			return this.Value.ToString();
		}
	}
}
