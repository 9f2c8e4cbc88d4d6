// Stand-in for NGUI (Tasharen UI kit): the widgets keep their colour, text and font; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = (value != null) ? value : ""; }
	}
}

public class UISprite : UIWidget
{
}

public class UISlicedSprite : UISprite
{
}

public class UIFont : MonoBehaviour
{
	UIFont mReplacement;

	// A font can hand its work on to another one (language-specific fonts); a font never replaces itself.
	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			UIFont rep = value;
			for (UIFont f = rep; f != null; f = f.mReplacement)
			{
				if (f == this)
				{
					rep = null;
					break;
				}
			}
			mReplacement = rep;
		}
	}
}
