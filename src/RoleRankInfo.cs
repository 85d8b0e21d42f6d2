/// <summary>
/// The player ranked just above: rank 0 means nobody is known above.
/// </summary>
public class RoleRankInfo
{
    public int rank;
    public string avatar;
    public string score;
    public string name;
}
