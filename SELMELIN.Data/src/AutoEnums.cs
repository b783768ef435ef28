/// <summary>
/// Two int-backed enums whose members have explicit values counted up from zero.
/// </summary>
public enum autoCondition : int
{
    Null = 0,
    EmptyOrNull = 1,
    Always = 2,
}

public enum autoTypes : int
{
    DateTime = 0,
    UserID = 1,
    GUID = 2,
    Empty = 3,
    Zero = 4,
}
