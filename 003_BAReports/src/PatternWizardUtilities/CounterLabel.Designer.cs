using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace dalraRa.Reports.PatternWizardUtilities
{
  [ComVisible(false), DesignTimeVisible(false)]
  public class CounterLabel : Label
  {
    private int m_total;
    private int m_current;
    private string m_text = "";
    private string m_splitter = "/";
    private string m_textAfter = "";

    public CounterLabel()
    {
    }

    public int Total
    {
      get { return m_total; }
      set { m_total = value; Changed(); }
    }
    public int Current
    {
      get { return m_current; }
      set { m_current = value; Changed(); }
    }
    [Localizable(true)]
    public string Promt
    {
      get { return m_text; }
      set { m_text = value; Changed(); }
    }
    [Localizable(true)]
    public string PromtAfter
    {
      get { return m_textAfter; }
      set { m_textAfter = value; Changed(); }
    }
    public bool IsValid
    {
      get { return m_total >= m_current; }
    }
    [Localizable(true)]
    public string Splitter
    {
      get { return m_splitter; }
      set { m_splitter = value; Changed(); }
    }
    private void Changed()
    {
      this.Text = m_text + m_current.ToString() + m_splitter
                          + m_total.ToString() + m_textAfter;
    }


    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.ResumeLayout(false);
    }
  }
}
