/*
 * Checks the rate prompt by feeding button answers through the console and reading the dialog and
 * URL lines from the captured log.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RateTests : SceneTest
{
    [Fact]
    public void PopupReportsTheButtonAndRatedOpensTheUrl()
    {
        Start();
        // The answers are consumed in order, one for each popup: REMIND for the first and RATED
        // for the second.
        Console.SetIn(new StringReader("REMIND\nRATED\n"));
        RateTool.RateAppPopup();
        Engine.Frame();
        string said = Said();
        Assert.Contains("[dialog] Result | REMIND button pressed", said);
        Assert.DoesNotContain("[url]", said);
        RateTool.RateAppPopup();
        Engine.Frame();
        said = Said();
        Assert.Contains("[url] open " + RateTool.Instance.AndtoidRateUrl, said);
        Assert.Contains("[dialog] Result | RATED button pressed", said);
    }

    [Fact]
    public void RateDirectOpensTheUrlAndKeepsTheClick()
    {
        Start();
        RateTool.RateAppDirect();
        Assert.Contains("[url] open " + RateTool.Instance.AndtoidRateUrl, Output.ToString());
        // The direct path opens the store link without a dialog and records that rating was
        // clicked.
        Assert.True(RateTool.Instance.WasRateClicked);
    }
}
