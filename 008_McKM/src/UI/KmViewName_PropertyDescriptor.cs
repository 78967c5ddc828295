namespace McKM.UI
{
	using McKM.ProjectManager.ViewModels;
	using McKM.Resources;
	using Pelvira.AplicationServices;
	using System.Linq.Expressions;

	/// <summary>
	/// Defines a new type descriptor that provides custom type information for <see cref="KmView"/> Name property.
	/// </summary>
	public class KmViewName_PropertyDescriptor : KmView_PropertyDescriptor
	{
		/// <summary>
		/// Descriptor for a view's Name; the name is locked when the view is part of a joint, and
		/// edits go through a project command rather than a direct assignment.
		/// </summary>
		public KmViewName_PropertyDescriptor(KmView_ViewModel Owner)
			: base(Owner, KmPMHelper.GetName(() => Strings.Denomination))
		{
			KmView view = GetView();
			if (view != null)
			{
				// Can't rename View if it's connected with another KmViews (same joint).
				m_IsReadOnly = view.IsJoint;
			}
		}

		public override object GetValue(object component)
		{
			// A missing view only logs a debug message and returns null, so the panel shows an
			// empty value instead of throwing.
			KmView view = GetView();
			if (view != null)
				return view.Name;
			McContext.DebugOutputMessage("Error: cant find view for \"Name\" property.");
			return null;
		}

		public override void SetValue(object component, object value)
		{
			// Re-entrancy protection: when property window must update selected object it sets same value again.
			if (KmPMHelper.IsInCommand)
				return;
			// The order matters: every command field must be set before RunCommand, which reads
			// them; the owning view model refreshes itself, so global synchronisation is
			// suppressed.
			KmPMHelper.Command_DontSynchronizeViewModel = true; // current owner will update himself.
			KmPMHelper.Command = KmProjectManagerCommand.kView_SetName;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	}
}
