// Called with the index of the option picked in a front end option popup.
public delegate void OnOptionSelected(int selection);
