/// <summary>
/// How close to the animal a matching dish was served.
/// </summary>
public enum GradeType
{
    perfect,
    best,
    good,
}
