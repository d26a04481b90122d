using DrareTor;
using UnityEngine;
using Xunit;
namespace Tests
{
    public class SmokeTests : WorldTest
    {
        [Fact]
        public void PlayerWalks()
        {
            Stage.Audio();
            Stage.Manager();
            Stage.Box("Ground", new Vector3(0, -0.5f), new Vector2(50, 1));
            var p = Stage.Player(new Vector3(0, 1.5f));
            p.moves = new[] { Stage.Attack() };
            Host.Step(30);
            System.Console.WriteLine("grounded " + p.grounded + " pos " + p.transform.position + " vel " + p.GetComponent<Rigidbody2D>().velocity);
            Host.SetAxis("Horizontal", 1);
            Host.Step(30);
            System.Console.WriteLine("grounded " + p.grounded + " pos " + p.transform.position);
            Assert.True(p.transform.position.x > 2);
        }
    }
}
