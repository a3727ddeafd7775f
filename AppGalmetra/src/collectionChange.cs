/// <summary>
/// Handler type taking a single string array argument and returning no value.
/// </summary>
public delegate void collectionChange ( string[] item ) ;
