// Called with the text entered in a front end text entry popup.
public delegate void OnTextEnteredCallback(string text);
