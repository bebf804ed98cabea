/// <summary>
/// An edit object that makes up the field itself: side, rail and art points. Importing notes
/// keeps these and drops every other object.
/// </summary>
public abstract class Ground : EditObject
{
}
