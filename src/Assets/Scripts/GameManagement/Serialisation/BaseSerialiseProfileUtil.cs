using System.Collections.Generic;

// Common code for loading and saving profile/settings/tweak files
public class BaseSerialiseProfileUtil
{
	// a stack that represents where we are in our scene hierarchy while loading this data
    List<string> m_pathSegments = new List<string>(64);
	protected string m_completePath = string.Empty;
	
	public void PushPath(string name)
	{
		m_pathSegments.Add(name);
		m_completePath += name + "/";
	}
	
	public void PopPath()
	{
		int lastSegment = m_pathSegments.Count - 1;

		m_pathSegments.RemoveAt(lastSegment);
        m_completePath = string.Empty;

        foreach(string path in m_pathSegments)
        {
            m_completePath += path + "/";
        }
	}	
}
