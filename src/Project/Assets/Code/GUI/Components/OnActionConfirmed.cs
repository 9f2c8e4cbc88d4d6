// Called with the answer of a front end confirm popup.
public delegate void OnActionConfirmed(bool confirmed);
