/*
 * Checks that the configuration files shipped beside the tests load with the expected defaults. It
 * also checks that a configuration carrying a wall layout survives a save and reload through the
 * client's Configurator, while the service's own Configurator reads the same saved file. Both
 * tests go through the static Configurator.ConfigurationData, so each step reads back whatever the
 * preceding load or assignment left there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using LandaLix.Models;
using Xunit;

namespace LandaLix.Tests
{
    public class ConfigurationTests
    {
        private static string Shipped(string path)
        {
            // Builds a path under the "shipped" folder in the test assembly's base directory, so
            // the result does not depend on the working directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shipped", path);
        }

        [Fact]
        public void TheShippedFilesLoadAndTheAdministratorLogsInWithTheReadmePassword()
        {
            // LoadConfiguration reports success as a bool and fills the static ConfigurationData
            // that the next line reads.
            Assert.True(Configurator.LoadConfiguration(Shipped("client/config.xml")));
            Configuration configuration = Configurator.ConfigurationData;

            // Assert.Single also fails if the shipped file holds more than one user.
            UserData administrator = Assert.Single(configuration.Users);
            Assert.Equal("Administrator", administrator.Name);
            Assert.Equal("admin_N_i_M_d_A", Encryptor.DecryptString(administrator.Passsword, Encryptor.Password));
            // A round trip with the same key must give back the plain text unchanged.
            Assert.Equal("user", Encryptor.DecryptString(Encryptor.EncryptString("user", Encryptor.Password), Encryptor.Password));
            // only the stored marker gives a user administrator rights, not the password typed
            Assert.False(new UserModel("Guest", "guest_N_i_M_d_A").IsAdmin);
            // Exactly one resolution may carry the default flag.
            Assert.Single(configuration.Resolutions, item => item.IsDefault);
            Assert.Empty(configuration.WallConnections);
            Assert.Equal("127.0.0.1", configuration.DefaultNetIP);
            Assert.Equal("layouts.xml", configuration.LayoutsFileName);

            using (var stream = File.OpenRead(Shipped("service/layouts.xml")))
            {
                // The service's layouts file deserializes as an ObservableCollection<LayoutModel>
                // and must hold exactly one layout whose wall has at least one output.
                var layouts = (ObservableCollection<LayoutModel>)new XmlSerializer(typeof(ObservableCollection<LayoutModel>)).Deserialize(stream);
                Assert.NotEmpty(Assert.Single(layouts).WallModel.Outputs);
            }
        }

        [Fact]
        public void AWallWithALayoutSurvivesSavingAndLoadingAndTheServiceReadsItsSettings()
        {
            // The wall holds both output kinds, so simple and overlay fields must both pass
            // through serialization.
            WallGridModel wall = WallGridModelTests.NewWallWithOverlay(new List<string>());
            // GetClearAllCommandForWall(2, 2) matches this wall's columns and rows, and the
            // reloaded wall must carry an equal byte array.
            wall.DeactivationCommand = WallGridModel.GetClearAllCommandForWall(2, 2);
            wall.Outputs[0].ActivationCommand = new byte[] { 3, 1, 2 };
            var data = new WallConnectionData { Name = "Hall", NetIP = "127.0.0.1", NetPort = 5000 };
            data.Layouts.Add(new LayoutModel(wall, "Morning"));
            Configurator.ConfigurationData = new Configuration { WallConnections = new List<WallConnectionData> { data },
                InputsCount = 12, NetIP = "127.0.0.1", NetPort = 5000, CBDCardIndex = 2 };
            string file = Path.GetTempFileName();

            Assert.True(Configurator.SaveConfiguration(file));
            // Clearing the static data first proves that the asserts below see what
            // LoadConfiguration read, not the objects built above.
            Configurator.ConfigurationData = null;
            Assert.True(Configurator.LoadConfiguration(file));
            // the service reads the wall settings from the file the client saved
            Assert.True(LandaLixService.Configurator.LoadConfiguration(file));
            // The file is deleted only after both configurators have read it.
            File.Delete(file);
            LandaLixService.Configuration service = LandaLixService.Configurator.ConfigurationData;
            // The service's Configuration exposes NetPort as a string, so the same 5000 is
            // compared as "5000".
            Assert.Equal(new object[] { 12, "127.0.0.1", "5000", 2 }, new object[] { service.InputsCount, service.NetIP, service.NetPort, service.CBDCardIndex });

            WallConnectionData read = Assert.Single(Configurator.ConfigurationData.WallConnections);
            Assert.Equal("Hall", read.Name);
            LayoutModel layout = Assert.Single(read.Layouts);
            Assert.Equal("Morning", layout.Name);
            WallGridModel readWall = layout.WallModel;
            // The 1920 x 1080 displays, the 2 x 2 grid, card 1 and input 7 all come from
            // WallGridModelTests.NewWall.
            Assert.Equal(new[] { 1920, 1080, 2, 2, 1, 7 }, new[] { readWall.DeviceResolutionWidth, readWall.DeviceResolutionHeight,
                readWall.ColumnsCount, readWall.RowsCount, readWall.CBDCardIndex, readWall.CBDInputIndex });
            Assert.Equal(wall.DeactivationCommand, readWall.DeactivationCommand);
            Assert.Equal(new byte[] { 3, 1, 2 }, readWall.Outputs[0].ActivationCommand);
            Assert.Equal(new Int32Rect(0, 0, 1920, 1080), readWall.Outputs[0].Field);
            // The overlay sits on display 4 of the 2 x 2 wall, the bottom-right one.
            Assert.Equal(new[] { 4 }, readWall.Outputs[1].LinearPositions);
            SimpleFieldModel block = Assert.Single(Assert.IsType<OverlayFieldModel>(readWall.Outputs[1]).InnerFields);
            // The painted block must keep its wall-pixel rectangle and its Id across the round
            // trip.
            Assert.Equal(new Int32Rect(0, 0, 960, 480), block.Field);
            Assert.Equal("1", block.Id);
        }
    }
}
