/*
 * Declares the two Box2D contact callbacks, begin and end. Each receives the implementer's own
 * fixture, the other fixture and the contact.
 */
using System.Web;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;
using Box2D.Collision;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    public interface IColapsable
    {
        void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact);
        void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact);
    }
}
