// Stand-in for the native interface of the leader note (McNote), whose state its native entity
// holds as the entity's own properties. Compiled into the core.

/// <summary>Native interface of the leader note (opaque).</summary>
internal struct IMcEntityNote { }
