using System;

namespace Pelvira.Architecture
{
    internal interface IArchNode
    {
        /// <summary>
        /// Id of an object.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Display name of the node.
        /// </summary>
        string Name { get; set; }
    }
}
