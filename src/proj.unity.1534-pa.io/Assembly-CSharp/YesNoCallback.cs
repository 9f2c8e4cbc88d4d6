// Called with the answer of a yes/no dialog.
public delegate void YesNoCallback(bool yes);
