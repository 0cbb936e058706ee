/// <summary>
/// Model categories: None as the default zero, Normal, tower foundation, three steps.
/// </summary>
public enum ModelType
{
    None,
    Normal,
    FoundationOfTower,
    FirstStepOfTower,
    SecondStepOfTower,
    ThirdStepOfTower
}
