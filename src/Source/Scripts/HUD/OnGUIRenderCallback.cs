// A renderer registered with GUIManager, called from its OnGUI.
public delegate void OnGUIRenderCallback();
