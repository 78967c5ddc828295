// Stand-in for Xbim.Ifc.Validation (not served): checks the entities that a transaction changed.
// At the Inverses level an inverse attribute of at most one relation (a single inverse) may not
// be held by several relations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;

namespace Xbim.Ifc.Validation
{
	[Flags]
	public enum ValidationFlags { None = 0, Inverses = 2 }

	public class ValidationResult
	{
		public string Message { get; set; }
	}

	public class Validator
	{
		public ValidationFlags ValidateLevel { get; set; }
		public bool CreateEntityHierarchy { get; set; }

		public IEnumerable<ValidationResult> Validate(IEnumerable<IPersistEntity> entities)
		{
			var results = new List<ValidationResult>();
			// Only the Inverses level is checked here and CreateEntityHierarchy has no effect,
			// while xBIM's Validator also checks attribute values and the schema's where rules.
			if (!ValidateLevel.HasFlag(ValidationFlags.Inverses)) return results;
			foreach (var e in entities.Where(e => e.Model != null && e.Model.Instances.Contains(e)))
			{
				foreach (var inverse in e.ExpressType.Inverses.Where(i => !typeof(IEnumerable).IsAssignableFrom(i.PropertyInfo.PropertyType)))
				{
					var holders = e.Model.Instances.Where<IPersistEntity>(r => inverse.PropertyInfo.PropertyType.IsInstanceOfType(r))
						.Count(r => Holds(r.GetType().GetProperty(inverse.EntityAttribute.InverseOf)?.GetValue(r), e));
					if (holders > 1)
						results.Add(new ValidationResult { Message = $"#{e.EntityLabel} {e.ExpressType.ExpressName}.{inverse.Name}: {holders} relations where one is allowed" });
				}
			}
			return results;
		}

		static bool Holds(object value, IPersistEntity e) => value == e || value is IEnumerable list && !(value is string) && list.Cast<object>().Contains(e);
	}

	public class IfcValidationReporter : IEnumerable<string>
	{
		readonly IEnumerable<ValidationResult> _results;
		public IfcValidationReporter(IEnumerable<ValidationResult> results) { _results = results; }
		public IEnumerator<string> GetEnumerator() => _results.Select(r => r.Message).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
