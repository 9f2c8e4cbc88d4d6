// Called when a dialog is dismissed with its continue (or go-to) button.
public delegate void ContinueCallback();
