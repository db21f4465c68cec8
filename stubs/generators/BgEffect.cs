// Writes fx/bgEffect as the content pipeline would: an .xnb holding an MGFX v10 effect for
// OpenGL, technique bgTechnique with one pass whose pixel shader draws the sprite's texture
// times its colour times the parameter alpha; the parameter counter is kept for the callers.
using System.IO;
using System.Text;

namespace ContentGenerator
{
    static class BgEffect
    {
        const string PixelShader =
@"#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor * ps_uniforms_vec4[0].x;
}
";

        public static byte[] Build()
        {
            byte[] body = Body();
            MemoryStream mgfx = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(mgfx);
            writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            writer.Write((byte)10);     // version
            writer.Write((byte)0);      // profile: OpenGL
            writer.Write(Hash(body));   // effect key
            writer.Write(body);
            writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            writer.Flush();
            byte[] effect = mgfx.ToArray();

            MemoryStream xnb = new MemoryStream();
            writer = new BinaryWriter(xnb);
            writer.Write(Encoding.ASCII.GetBytes("XNBd"));
            writer.Write((byte)5);      // version
            writer.Write((byte)0);      // flags
            writer.Write(0);            // file size, set below
            writer.Write7BitEncodedInt(1);
            writer.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null");
            writer.Write(0);            // reader version
            writer.Write7BitEncodedInt(0);  // shared resources
            writer.Write7BitEncodedInt(1);  // the object's reader
            writer.Write(effect.Length);
            writer.Write(effect);
            writer.Flush();
            byte[] result = xnb.ToArray();
            System.BitConverter.GetBytes(result.Length).CopyTo(result, 6);
            return result;
        }

        static byte[] Body()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // One constant buffer holding alpha (parameter 1) in its first register.
            writer.Write(1);
            writer.Write("ps_uniforms_vec4");
            writer.Write((short)16);
            writer.Write(1);
            writer.Write(1);
            writer.Write((ushort)0);

            // One pixel shader, sampling the sprite's texture through parameter 2.
            writer.Write(1);
            writer.Write(false);
            byte[] glsl = Encoding.UTF8.GetBytes(PixelShader);
            writer.Write(glsl.Length);
            writer.Write(glsl);
            writer.Write((byte)1);      // samplers
            writer.Write((byte)0);      // 2D
            writer.Write((byte)0);      // texture slot
            writer.Write((byte)0);      // sampler slot
            writer.Write(false);        // no sampler state
            writer.Write("ps_s0");
            writer.Write((byte)2);
            writer.Write((byte)1);      // constant buffers
            writer.Write((byte)0);
            writer.Write((byte)0);      // attributes

            writer.Write(3);
            Scalar(writer, "counter");
            Scalar(writer, "alpha");
            writer.Write((byte)3);      // object
            writer.Write((byte)7);      // texture2D
            writer.Write("Texture");
            writer.Write("");
            writer.Write(0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write(0);
            writer.Write(0);

            writer.Write(1);
            writer.Write("bgTechnique");
            writer.Write(0);
            writer.Write(1);
            writer.Write("Pass1");
            writer.Write(0);
            writer.Write(-1);           // SpriteBatch's vertex shader stays
            writer.Write(0);
            writer.Write(false);
            writer.Write(false);
            writer.Write(false);

            writer.Flush();
            return stream.ToArray();
        }

        static void Scalar(BinaryWriter writer, string name)
        {
            writer.Write((byte)0);      // scalar
            writer.Write((byte)3);      // single
            writer.Write(name);
            writer.Write("");
            writer.Write(0);
            writer.Write((byte)1);
            writer.Write((byte)1);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0f);
        }

        static int Hash(byte[] data)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (byte b in data)
                    hash = (hash ^ b) * 16777619;
                return hash;
            }
        }
    }
}
