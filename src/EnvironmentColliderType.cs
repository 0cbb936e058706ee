/// <summary>
/// Four collider categories, with None as the default zero value.
/// </summary>
public enum EnvironmentColliderType
{
    None,
    Way,
    LeftOrRight,
    FrontOrBack
}
