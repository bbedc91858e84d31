/*
 * xUnit tests that check the pipeline's rules against real data: texture name transforms, surface
 * lookup, reload and preview images, Photoshop version names and registry detection, and Targa to
 * DDS compression. xUnit builds a new instance for each test, so the constructor's Pipeline.Load
 * runs before every one. The registry and DDS tests change the real machine and file system; the
 * registry test removes its keys afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using LORVIVIO.Interop.Adobe;
using LORVIVIO.Pipeline.PBR;
using Microsoft.Win32;
using Xunit;

namespace PhotoshopPBR.Tests
{
    public class RulesTests
    {
        public RulesTests()
        {
            Pipeline.Load();
        }

        [Fact]
        public void TransformDropsExtensionAndMasterMaterialMark()
        {
            Assert.Equal("Normal", TextureNamingConvention.Normal.Name);
            // The extension and a trailing _MM are dropped before the suffix is added:
            // "rock_MM.psd" and "rock.psd" both give "rock_N". An _MM that is not at the end
            // stays, as "rock_MM_old_A" shows.
            Assert.Equal("rock_N", TextureNamingConvention.Normal.Transform("rock_MM.psd"));
            Assert.Equal("rock_N", TextureNamingConvention.Normal.Transform("rock.psd"));
            Assert.Equal("rock_MM_old_A", TextureNamingConvention.Albedo.Transform("rock_MM_old.psd"));
        }

        [Fact]
        public void SurfacesAreFoundByGroupNameFullNameAndMaskColour()
        {
            Surface steel = SurfaceManager.GetSurface("Metal", "Steel");
            Assert.Equal("Metal.Steel", steel.FullName);
            Assert.True(steel.IsMetal);
            // Assert.Same checks reference identity, so every lookup form must return the one
            // loaded instance, not a copy.
            Assert.Same(steel, SurfaceManager.GetSurface("Metal.Steel"));
            Assert.Same(steel, SurfaceManager.GetSurface(steel.ModifierFullName));
            Assert.Same(steel, SurfaceManager.GetSurfaceByMaskColor("255,0,0"));
            // A bare name without its group matches nothing and gives null, not an exception.
            Assert.Null(SurfaceManager.GetSurface("Steel"));
            Assert.Null(SurfaceManager.GetSurface("Metal", "Cotton"));
            Assert.Null(SurfaceManager.GetSurfaceByMaskColor("1,2,3"));
            Assert.True(SurfaceManager.GetSurface("Fabric.Cotton").IsSheen);
        }

        [Fact]
        public void SurfacesReloadWithTheirValuesWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE the decimal separator is a comma, so the reloaded values below only
                // come out right if loading does not depend on the current culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                SurfaceManager.Load();
            }
            finally
            {
                // Only Load runs under de-DE; restoring the culture in finally keeps a failing
                // load from leaving it set for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Surface steel = SurfaceManager.GetSurface("Metal", "Steel");
            Assert.Equal(89, steel.Roughness.R);
            Assert.Equal(0.2, steel.RoughnessModifierLimit, 3);
            Assert.Equal(9, SurfaceManager.GetAllSurfaces().Count);
        }

        [Fact]
        public void SurfacePreviewImageIndexWraps()
        {
            Surface steel = SurfaceManager.GetSurface("Metal", "Steel");
            Assert.Equal(2, steel.ImageFilenames.Count);
            // With two images, stepping up from 1 wraps to 0 and stepping down from 0 wraps back
            // to 1.
            steel.CurrentImageIndex = 1;
            steel.CurrentImageIndex++;
            Assert.Equal(0, steel.CurrentImageIndex);
            steel.CurrentImageIndex--;
            Assert.Equal(1, steel.CurrentImageIndex);
            Assert.EndsWith("default.png", SurfaceManager.GetSurface("Stone", "Brick").ImageFilename);
        }

        [Fact]
        public void PhotoshopVersionsNameTheirDisplayNameAndRegistryKey()
        {
            Assert.Equal("Adobe Photoshop CS6", PhotoshopVersion.CS6.DisplayName());
            Assert.Equal(@"Software\Adobe\Photoshop\80.0", PhotoshopVersion.CreativeCloud2014.RegistryKey());
            Assert.Equal(@"Software\Adobe\Photoshop\9.0", PhotoshopVersion.CS2.RegistryKey());
            // CS's key is not a 64-bit key, and None has neither.
            Assert.Throws<ArgumentException>(() => PhotoshopVersion.CS.RegistryKey());
            Assert.Throws<ArgumentException>(() => PhotoshopVersion.None.DisplayName());
        }

        [Fact]
        public void TheLatestInstalledVersionIsTheNewestKeyInTheRegistry()
        {
            // The 64-bit view of LocalMachine is opened explicitly, so the keys land where the
            // 64-bit registry keys point; writing there needs rights to change LocalMachine.
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                try
                {
                    // Starts with no Photoshop key present; after CS5 and then CreativeCloud are
                    // added, the newest one is reported.
                    Assert.False(PhotoshopApplication.IsInstalled());
                    root.CreateSubKey(PhotoshopVersion.CS5.RegistryKey()).Close();
                    Assert.Equal(PhotoshopVersion.CS5, PhotoshopApplication.GetLatestInstalledVersion());
                    root.CreateSubKey(PhotoshopVersion.CreativeCloud.RegistryKey()).Close();
                    Assert.True(PhotoshopApplication.IsInstalled());
                    Assert.Equal(PhotoshopVersion.CreativeCloud, PhotoshopApplication.GetLatestInstalledVersion());
                }
                finally
                {
                    // Passing false means a key that was never created is skipped rather than
                    // raising an error.
                    root.DeleteSubKeyTree(PhotoshopVersion.CS5.RegistryKey(), false);
                    root.DeleteSubKeyTree(PhotoshopVersion.CreativeCloud.RegistryKey(), false);
                }
            }
        }

        [Fact]
        public void CompressTurnsATargaIntoADds()
        {
            string tga = Path.Combine(Pipeline.NewFolder(), "map.tga");
            // An uncompressed 32-bit Targa of 4x4 grey pixels.
            byte[] header = { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 4, 0, 4, 0, 32, 8 };
            // 4 by 4 pixels at 4 bytes each gives 64 bytes, all set to 128.
            byte[] pixels = new byte[4 * 4 * 4];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 128;
            File.WriteAllBytes(tga, Combine(header, pixels));

            string dds = DDS.Compress(tga.Replace('/', '\\'), new[] { DDSInputOption.Color }, new[] { DDSCompression.DXT5 });

            Assert.EndsWith("map.dds", dds);
            byte[] written = File.ReadAllBytes(dds);
            // A DDS file starts with the four ASCII bytes "DDS ", so this checks that a real DDS
            // file was written.
            Assert.Equal("DDS ", System.Text.Encoding.ASCII.GetString(written, 0, 4));
        }

        /// <summary>
        /// Returns a new array holding a and then b; the 18-byte header and 64 pixel bytes give an
        /// 82-byte file.
        /// </summary>
        private static byte[] Combine(byte[] a, byte[] b)
        {
            byte[] all = new byte[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }
    }
}
