/*
 * Contract for a document seen as a container of objects with a Guid id, with adding, removing and
 * typed lookup by id.
 */
using System;
using System.Collections.Generic;


namespace Pelvira.Architecture
{
	internal interface IContainer
	{
		Guid Id { get; }

	    void Add(object item);

	    void Remove(object item);

		IEnumerable<object> Objects { get; }

	    TMcObject GetMcEntity<TMcObject>(Guid id) where TMcObject : McObject;
    }
}
