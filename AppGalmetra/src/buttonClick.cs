/// <summary>
/// Handler type taking cancel by reference, so a handler's assignment reaches the invoking code.
/// </summary>
public delegate void buttonClick ( ref bool cancel ) ;
