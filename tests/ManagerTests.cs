/*
 * Checks the shared manager with xunit facts. One group covers loading, including the failure when
 * no resource library is found. Another covers string, object, icon and stream lookups in the
 * current culture. The rest cover culture fallback, switching back and forth, and releasing
 * resources until the next culture switch.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Xunit;
using ZwSybleResManager;

// The instance is shared: each test first sets the culture it needs.
public class ManagerTests
{
    static readonly CultureInfo English = new CultureInfo("en-US");
    static readonly CultureInfo Chinese = new CultureInfo("zh-CN");

    static string Read(Stream stream)
    {
        return new StreamReader(stream).ReadToEnd();
    }

    [Fact]
    public void LoadResourceSharesOneInstance()
    {
        Manager manager = Manager.LoadResource(English);
        Assert.Same(manager, Manager.Instance());
        // Passing null still returns the existing instance.
        Assert.Same(manager, Manager.LoadResource(null));
        Assert.Equal("ZwSybleRes.Properties.ZwSybleRes", manager.BaseName);
    }

    /// <summary>
    /// Copies the manager assembly alone into a fresh temp folder and loads it from there, so that
    /// copy has no resource library beside it. Because LoadResource is invoked by reflection, its
    /// exception arrives wrapped in TargetInvocationException.
    /// </summary>
    [Fact]
    public void LoadResourceWithoutResourceLibraryThrows()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string copy = Path.Combine(dir, "ZwSybleResManager.dll");
        File.Copy(typeof(Manager).Assembly.Location, copy);
        MethodInfo load = Assembly.LoadFile(copy).GetType("ZwSybleResManager.Manager").GetMethod("LoadResource");
        var e = Assert.Throws<TargetInvocationException>(() => load.Invoke(null, new object[] { English }));
        Assert.Equal("Assembly error!", e.InnerException.Message);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void GetStringReadsCurrentCulture()
    {
        Manager manager = Manager.LoadResource(English);
        Assert.Equal("Hello", manager.GetString("Greeting"));
        // An empty name yields an empty string here, while GetObject yields null for the same
        // name.
        Assert.Equal("", manager.GetString(""));
    }

    [Fact]
    public void GetObjectAndIndexerReadCurrentCulture()
    {
        Manager manager = Manager.LoadResource(English);
        Assert.Equal("Goodbye", manager.GetObject("Farewell"));
        Assert.Equal("Goodbye", manager["Farewell"]);
        Assert.Null(manager.GetObject(""));
    }

    [Fact]
    public void GetIcoGivesIconsOnly()
    {
        Manager manager = Manager.LoadResource(English);
        Assert.Equal(16, manager.GetIco("AppIcon").Width);
        // A name that holds a string, not an icon, gives null rather than throwing.
        Assert.Null(manager.GetIco("Greeting"));
        Assert.Null(manager.GetIco(""));
    }

    [Fact]
    public void GetStreamGivesResourceStream()
    {
        Manager manager = Manager.LoadResource(English);
        Assert.Equal("Resources of ZwSybleRes.\n", Read(manager.GetStream("Notes")));
        Assert.Null(manager.GetStream(""));
    }

    [Fact]
    public void SwitchingBackAndForthKeepsEveryResourceReadable()
    {
        // Going English, Chinese, then English again checks that returning to a culture already
        // used still serves icons and streams.
        foreach (var step in new[] { Tuple.Create(English, "Hello"), Tuple.Create(Chinese, "你好"), Tuple.Create(English, "Hello") })
        {
            Manager manager = Manager.LoadResource(step.Item1);
            Assert.Equal(step.Item2, manager.GetString("Greeting"));
            Assert.NotNull(manager.GetIco("AppIcon"));
            Assert.Equal("Resources of ZwSybleRes.\n", Read(manager.GetStream("Notes")));
        }
    }

    [Fact]
    public void CurrentCultureFallsBackToNeutralAndDefault()
    {
        Manager manager = Manager.LoadResource(English);
        manager.CurrentCulture = Chinese;
        // zh-CN has its own Farewell entry.
        Assert.Equal("再见", manager.GetString("Farewell"));
        manager.SwitchCulture(new CultureInfo("fr-FR"));
        // fr-FR has no entry, so the lookup falls back to the default text.
        Assert.Equal("Goodbye", manager.GetString("Farewell"));
        manager.SwitchCulture(null);
        // A null culture selects the thread's current UI culture.
        Assert.Equal(CultureInfo.CurrentUICulture, manager.CurrentCulture);
    }

    [Fact]
    public void ReleaseAllResourcesUntilSwitchCulture()
    {
        Manager manager = Manager.LoadResource(English);
        manager.ReleaseAllResources();
        // After release, lookups throw until SwitchCulture loads the resources again.
        Assert.Throws<NullReferenceException>(() => manager.GetString("Greeting"));
        manager.SwitchCulture(English);
        Assert.Equal("Hello", manager.GetString("Greeting"));
    }
}
