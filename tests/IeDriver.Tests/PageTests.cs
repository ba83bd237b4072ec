using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SHDocVw;
using mshtml;
using Xunit;

namespace WebEcs.Tests
{
	public class FieldAndClickTests
	{
		private const string FORM = "<form name='login' action='done.html'>"
			+ "<input type='text' name='user' value='old'><input type='password' name='pass'>"
			+ "<input type='checkbox' name='agree'><input type='submit' name='go' value='Log In'>"
			+ "<button type='submit' name='alt' value='b'>Go There</button></form>"
			+ "<a id='nextlink' href='done.html?by=id'>Next</a>";

		[Fact]
		public void FieldsAreSetAndReadBack()
		{
			Pages pages = new Pages();
			pages.Open("f.html", "Fields", FORM);
			Assert.Equal("old", pages.driver.GetEditBoxValue("user"));
			pages.driver.SetEditBoxValue("user", "alice");
			pages.driver.SetElement("pass", "pw1");
			Assert.Equal("alice", pages.driver.GetEditBoxValue("user"));
			Assert.Equal("pw1", pages.driver.GetEditBoxValue("pass"));
			pages.driver.ClickEditbox("user");
			pages.driver.ClickAndSetEditbox("pass", "pw2");
			Assert.Equal("pw2", pages.driver.GetEditBoxValue("pass"));
		}

		[Fact]
		public void ButtonsAndCheckBoxSubmitTheForm()
		{
			Pages pages = new Pages();
			pages.Write("done.html", "Done", "done");
			pages.Open("f.html", "Fields", FORM);
			pages.driver.SetEditBoxValue("user", "alice");
			pages.driver.ClickCheckbox("agree", false);
			Assert.True(pages.driver.ClickButton("go", true));
			Assert.EndsWith("done.html?user=alice&pass=&agree=on&go=Log%20In", pages.driver.GetLocationUrl());

			pages.Open("f.html", "Fields", FORM);
			pages.driver.ClickCheckbox("agree", false);
			pages.driver.ClickCheckbox("agree", false);
			Assert.True(pages.driver.ClickButtonWithValue("button", "Go There", false));
			Assert.EndsWith("done.html?user=old&pass=&alt=b", pages.driver.GetLocationUrl());

			pages.Open("f.html", "Fields", FORM);
			Assert.True(pages.driver.ClickButton2("go", false));
			Assert.Contains("go=Log%20In", pages.driver.GetLocationUrl());
		}

		[Fact]
		public void ElementsAreClickedByIdAndByValue()
		{
			Pages pages = new Pages();
			pages.Write("done.html", "Done", "done");
			pages.Open("f.html", "Fields", FORM);
			pages.driver.ClickElementById("nextlink");
			Assert.EndsWith("done.html?by=id", pages.driver.GetLocationUrl());
			pages.Open("f.html", "Fields", FORM);
			pages.driver.ClickElementByValue("A", "Next");
			Assert.EndsWith("done.html?by=id", pages.driver.GetLocationUrl());
		}
	}

	public class LinkTests
	{
		private const string LINKS = "<a href='t.html?n=1'>Report A</a> <a href='t.html?n=2&amp;kind=old'>Report B</a> "
			+ "<a href='t.html?n=3&amp;kind=new'>Report C</a> <a href='t.html?n=4'>Edit</a> <a href='t.html?n=5' class='icon'>delete</a>";

		private static string ClickAndLand(Func<IeDriver, bool> click, bool bExpected)
		{
			Pages pages = new Pages();
			pages.Write("t.html", "Target", "target");
			pages.Open("links.html", "Links", LINKS);
			Assert.Equal(bExpected, click(pages.driver));
			return pages.driver.GetLocationUrl();
		}

		[Fact]
		public void LinksAreFoundByNameAndExactText()
		{
			Assert.EndsWith("t.html?n=2&kind=old", ClickAndLand(d => d.ClickLink("Report B", true), true));
			Assert.EndsWith("links.html", ClickAndLand(d => d.ClickLink("Report Z", false), false));
			Assert.EndsWith("t.html?n=1", ClickAndLand(d => d.ClickExactLink("Report A", false), true));
			Assert.EndsWith("links.html", ClickAndLand(d => d.ClickExactLink("Report", false), false));
		}

		[Fact]
		public void IconButtonLinkFollowsItsTarget()
		{
			Assert.EndsWith("t.html?n=5", ClickAndLand(d => d.ClickIconButtonLink("Edit", "icon", false), true));
			Assert.EndsWith("links.html", ClickAndLand(d => d.ClickIconButtonLink("Missing", "icon", false), false));
		}

		[Fact]
		public void LinksAreFilteredInAndOut()
		{
			Assert.EndsWith("n=3&kind=new", ClickAndLand(d => d.ClickLinkWithFilter("Report", "new", false), true));
			Assert.EndsWith("links.html", ClickAndLand(d => d.ClickLinkWithFilter("Report", "none", false), false));
			Assert.EndsWith("t.html?n=1", ClickAndLand(d => d.ClickLinkWithoutFilter("Report", "kind", false), true));
			Assert.EndsWith("n=2&kind=old", ClickAndLand(d => d.ClickLinkWithFilters("Report", "none", "old", false), true));
			Assert.EndsWith("t.html?n=1", ClickAndLand(d => d.ClickLinkWithoutFilters("Report", "old", "new", false), true));
			Assert.EndsWith("links.html", ClickAndLand(d => d.ClickLinkWithoutFilters("Report", "n=", "x", false), false));
		}
	}

	public class DropBoxTests
	{
		private const string BOX = "<form><select name='batchType'><option value='1'>Claims 837</option>"
			+ "<option value='2'>Eligibility 270</option><option value='3'>Claims Status 276</option></select></form>";

		private static string Selected(Pages pages)
		{
			HTMLDocument doc = (HTMLDocument)pages.ie.Document;
			return ((HTMLInputElement)doc.all.item("batchType", 0)).value;
		}

		private static string Finishes(Func<string> setDropBox)
		{
			Task<string> task = Task.Run(setDropBox);
			Assert.True(task.Wait(30000), "the drop box search did not end");
			return task.Result;
		}

		[Fact]
		public void OptionIsSelectedWhenFoundAndNotWhenMissing()
		{
			Pages pages = new Pages();
			pages.Open("box.html", "Box", BOX);
			Assert.True(pages.driver.SetDropBoxSelectedValue("batchType", "Eligibility", true));
			Assert.Equal("2", Selected(pages));
			Assert.Equal("Eligibility 270", pages.driver.SetDropBoxReturnValue("batchType", "elig", true));
			Assert.Equal("", Finishes(() => pages.driver.SetDropBoxReturnValue("batchType", "Remittance", true)));
			Assert.False(pages.driver.SetDropBoxSelectedValue("batchType", "Remittance", true));
			Assert.False(pages.driver.SetDropBoxSelectedValue("otherBox", "Claims", true));
		}

		[Fact]
		public void OptionIsSelectedByValueAndFilters()
		{
			Pages pages = new Pages();
			pages.Open("box.html", "Box", BOX);
			Assert.Equal("Claims Status 276", pages.driver.SetDropBoxWithFilter("batchType", "Claims", "276", true));
			Assert.Equal("3", Selected(pages));
			pages.Open("box.html", "Box", BOX);
			Assert.Equal("Claims Status 276", pages.driver.SetDropBoxWithFilters("batchType", "Claims", "Status", "276", true));
			pages.Open("box.html", "Box", BOX);
			Assert.Equal("", Finishes(() => pages.driver.SetDropBoxWithFilter("batchType", "Claims", "999", true)));
			pages.Open("box.html", "Box", BOX);
			Assert.Equal("", Finishes(() => pages.driver.SetDropBoxWithFilters("batchType", "Claims", "Status", "999", true)));
		}
	}
}
