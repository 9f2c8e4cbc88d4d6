// Called with the text of the option picked in an options dialog.
public delegate void OptionsCallback(string option);
