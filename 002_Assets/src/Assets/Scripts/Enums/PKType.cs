// PK 来源
public enum PKType
{
    FromRank = 0,
    FromFamily,
}
