/*
 * Checks rules that need no running game: parsing a server address with a default port, converting
 * Rgb24 colours between sRGB bytes and linear floats, and the easing curves.
 */
using Game.Modules.Core.NetCode;
using Game.Modules.Painting;
using Game.Modules.Painting.Utility;
using Unity.Mathematics;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    public class PlainRulesTests
    {
        /// <summary>
        /// 7979 is the default port, used when the input names none. An IPv6 host with a port needs
        /// brackets, and surrounding spaces are trimmed.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1", "127.0.0.1", 7979)]
        [InlineData("::1", "::1", 7979)]
        [InlineData("[::1]:8000", "::1", 8000)]
        [InlineData("[::1]", "::1", 7979)]
        [InlineData("127.0.0.1:8000", "127.0.0.1", 8000)]
        [InlineData(" example.org:1234 ", "example.org", 1234)]
        [InlineData("localhost", "localhost", 7979)]
        public void ServerAddressAcceptsHostsAndPorts(string input, string host, int port)
        {
            Assert.True(ServerAddress.TryParse(input, 7979, out var address));
            Assert.Equal(host, address.Host);
            Assert.Equal(port, address.Port);
        }

        [Theory]
        [InlineData("user@host")]
        [InlineData("a:b:c")]
        [InlineData("host:0")]
        [InlineData("host:")]
        [InlineData("host:+12")]
        [InlineData("host:70000")]
        [InlineData("[127.0.0.1]:80")]
        [InlineData("[::1]x")]
        [InlineData("host/path")]
        [InlineData("")]
        public void ServerAddressRejectsOtherForms(string input)
        {
            Assert.False(ServerAddress.TryParse(input, 7979, out _));
        }

        [Fact]
        public void ServerAddressRejectsADefaultPortOfZero()
        {
            Assert.False(ServerAddress.TryParse("127.0.0.1", 0, out _));
        }

        [Fact]
        public void Rgb24RoundTripsThroughLinearAndRoundsSrgb()
        {
            for (var v = 0; v < 256; v++)
            {
                // Red runs through every byte value, green through all of them backwards, and blue
                // through 0 to 127. Each colour must survive the trip to linear and back.
                var color = new Rgb24((byte)v, (byte)(255 - v), (byte)(v / 2));
                Assert.Equal(color, Rgb24.FromLinear(color.ToLinear()));
            }

            // 0.5 × 255 = 127.5 becomes 128, while -1 and 2 clamp to 0 and 255.
            Assert.Equal(new Rgb24(128, 0, 255), Rgb24.FromSrgb(new float3(0.5f, -1f, 2f)));
            Assert.InRange(new Rgb24(128, 128, 128).ToLinear().x, 0.215f, 0.217f);
        }

        [Fact]
        public void EaseCurvesKeepTheirEndsAndBezierShape()
        {
            foreach (EasingMode mode in System.Enum.GetValues(typeof(EasingMode)))
            {
                Assert.Equal(0f, EaseUtility.Evaluate(mode, 0f), 3);
                Assert.Equal(1f, EaseUtility.Evaluate(mode, 1f), 3);
            }

            // The standard ease curve is already at about 0.80 halfway through.
            Assert.Equal(0.802f, EaseUtility.Evaluate(EasingMode.Ease, 0.5f), 2);
            Assert.Equal(0.5f, EaseUtility.Evaluate(EasingMode.EaseInOut, 0.5f), 3);
            // An input past 1 still yields 1.
            Assert.Equal(1f, EaseUtility.Evaluate(EasingMode.Linear, 3f));
        }
    }
}
