using System;

/// <summary>
/// Base of the inspector-editable copies of the JSON models: SetModel copies a model's values in.
/// </summary>
[Serializable]
public abstract class EditableEntityModel
{
    public abstract void SetModel(object clone);
}
