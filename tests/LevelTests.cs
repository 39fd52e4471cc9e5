using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class LevelTests
{
	[Fact]
	public void WinningTheFirstLevel()
	{
		New();
		Play();
		Win();
		Assert.Equal("VICTORY", Text("uiLabelComplitedText"));
	}
}
