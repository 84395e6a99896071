// The page a help sub-page is on; only used as a field type.
public enum PageNumber
{
}
