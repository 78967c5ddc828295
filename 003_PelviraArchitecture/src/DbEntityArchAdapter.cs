/*
 * Wraps an McDbEntity so that it can act as an IDbEntity. Named property reads and writes go
 * through the wrapped entity's ObjectProperties collection. Once disposed, or when built with
 * null, reads return null or an empty set and writes are ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	class DbEntityArchAdapter : IDbEntity, IDisposable
	{
		private McDbEntity _dbEntity;
		public DbEntityArchAdapter(McDbEntity dbEntity)
		{
			_dbEntity = dbEntity;
		}

		public McEntity Entity
		{
			get { return _dbEntity == null ? null : _dbEntity.Entity; }
		}

		public IEnumerable<PropertyDescriptor> ObjectProperties
		{
			get
			{
				if (_dbEntity != null)
				{
					return _dbEntity.ObjectProperties.OfType<PropertyDescriptor>();
				}

				return new PropertyDescriptor[0];
			}
		}

		public void SetObjProperty(string propertyName, object propertyValue)
		{
			if (_dbEntity != null)
			{
				_dbEntity.ObjectProperties[propertyName] = propertyValue;
			}
		}

		public object GetObjProperty(string propertyName)
		{
			if (_dbEntity != null)
			{
				// A missing property name is passed through to GetValueEx with null as the second
				// argument.
				return _dbEntity.ObjectProperties.GetValueEx(propertyName, null);
			}

			return null;
		}

		public void Dispose()
		{
			// Only drops the reference, so the wrapped entity itself stays untouched.
			_dbEntity = null;
		}
	}
}
