using System.IO;

// Writes lines of comma separated values to a file, for dumping tweak values to a spreadsheet.
public class CSVLogger
{
	private StreamWriter m_writer;

	public CSVLogger(string fileName)
	{
		m_writer = new StreamWriter(fileName, false);
		m_writer.AutoFlush = true;
	}

	public void WriteLine(string line)
	{
		m_writer.WriteLine(line);
	}
}
