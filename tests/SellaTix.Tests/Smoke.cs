using System.Windows.Forms;
using Xunit;
public class Smoke { [Fact] public void FormShows() { var f = new Form(); f.Show(); Application.DoEvents(); Assert.True(f.Visible); f.Close(); } }
