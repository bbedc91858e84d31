using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
public class SmokeTests
{
    [Fact]
    public void Naming() { LORVIVIO.Pipeline.PBR.TextureNamingConvention.LoadFromConfig(System.Environment.GetEnvironmentVariable("LORVIVIO_TOOLS_ROOT") + @"\techart\etc\config\material\namingConventions.xml"); Assert.Equal("rock_N", LORVIVIO.Pipeline.PBR.TextureNamingConvention.Normal.Transform("rock_MM.psd")); }
}
