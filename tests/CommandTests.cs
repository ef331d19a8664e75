/*
 * Checks the add-in's one named command through a fresh Host: loading registers it, and running it
 * reports it enabled and handled.
 */
using EnvDTE;
using VisualStudio;
using Xunit;

namespace Tests
{
	public class CommandTests
	{
		[Fact]
		public void LoadedAddInRegistersAndRunsItsCommandAlone()
		{
			Host				host = new Host();
			vsCommandStatus		status;
			host.LoadAddIn(new MCXDoc.Connect());

			Assert.Equal(new[] { "MCXDoc.Connect.MCXDoc" }, host.CommandNames);
			Assert.True(host.RunCommand("MCXDoc.Connect.MCXDoc", out status));
			Assert.Equal(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled, status);
			// Any other name is not run, so handled stays false and the status Unsupported.
			Assert.False(host.RunCommand("MCXDoc.Connect.Other", out status));
			Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, status);
		}
	}
}
