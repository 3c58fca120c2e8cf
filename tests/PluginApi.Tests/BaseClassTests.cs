using System;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using Xunit;

namespace PluginApi.Tests
{
    /// <summary>The plug-in and control base classes as the host drives them.</summary>
    public class BaseClassTests
    {
        class Gauge : ControlBase
        {
            public readonly ManualResetEvent Initialized = new ManualResetEvent(false);
            public bool Translated;
            protected override void OnInitControl() { Initialized.Set(); }
            public override void OnTranslation(string language) { Translated = true; }
        }

        class Screen : PluginBase
        {
            public int Activations;
            public bool Fail;
            protected override void OnPluginActivate(object sender, ActivationData activationdata)
            {
                Activations++;
                if (Fail) throw new InvalidOperationException("plug-in fault");
            }
        }

        [Fact]
        public void TheHostInitialisesAControlOffTheUiThreadAndTranslatesIt()
        {
            using (var gauge = new Gauge { Name = "Gauge" })
            {
                gauge.InitPlugin();
                Assert.True(gauge.Initialized.WaitOne(10000));
                for (int i = 0; i < 100 && gauge.IsInitializing; i++) Thread.Sleep(50);
                Assert.False(gauge.IsInitializing);
                Assert.True(gauge.Translated);
            }
        }

        [Fact]
        public void APluginIsActiveAfterActivationEvenWhenItsHookThrows()
        {
            using (var screen = new Screen { Fail = true })
            {
                screen.ActivatePlugin(this, null);
                Assert.True(screen.IsActive);
                Assert.Equal(1, screen.Activations);

                screen.DeactivatePlugin();
                Assert.False(screen.IsActive);
            }
        }
    }
}
