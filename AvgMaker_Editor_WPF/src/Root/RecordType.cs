namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// What a record of MakeClass_New undoes and redoes. What OldContent and NewContent hold
    /// depends on it: the scene's events (UpdateEvent), the added or removed scene (AddMap,
    /// DeleteMap), the old and new name (UpdateMapName), the old and new parent id
    /// (UpdateMapParent); ChangEventList holds nothing and only shows the list again.
    /// </summary>
    public enum RecordType
    {
        UpdateEvent,
        AddMap,
        DeleteMap,
        UpdateMapName,
        UpdateMapParent,
        ChangEventList
    }

    /// <summary>
    /// The kind of change a record of MakeClass makes.
    /// </summary>
    public enum OperateType
    {
        Add,
        Del,
        Update
    }

    /// <summary>
    /// What a record of MakeClass changes: a scene of the story tree or the events of a scene.
    /// </summary>
    public enum ObjectType
    {
        MapNode,
        EventList
    }

    /// <summary>
    /// How a record of MakeClass changes a scene; None for records of events.
    /// </summary>
    public enum MapOperateType
    {
        None,
        ChangeMode,
        ChangeName,
        ChangeOrder,
        ChangeParent
    }
}
