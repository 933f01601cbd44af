// Stand-in for Unity's media types and WWW, not the real engine: nothing is decoded or played; sizes
// and lengths come from the files' headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        // Blank textures are 8x8, as Unity's.
        internal Texture2D() : this(8, 8)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The format and mip-chain flag are ignored here, whereas Unity allocates the texture in
        /// that format, with mipmaps when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        // Nothing is rendered, so the pixels read are black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Empty here, whereas Unity uploads changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        // A screen capture needs a renderer, which the stand-in does not have.
        public byte[] EncodeToPNG()
        {
            throw new NotSupportedException("Nothing is rendered in the stand-in.");
        }

        // Width and height from a PNG's IHDR or a JPEG's start-of-frame; null for other data.
        internal static Texture2D FromImageHeader(byte[] d)
        {
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                return new Texture2D(BigEndianInt(d, 16), BigEndianInt(d, 20));
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return null;
            }
            int pos = 2;
            while (pos + 9 < d.Length && d[pos] == 0xFF)
            {
                byte marker = d[pos + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return new Texture2D((d[pos + 7] << 8) | d[pos + 8], (d[pos + 5] << 8) | d[pos + 6]);
                }
                pos += 2 + ((d[pos + 2] << 8) | d[pos + 3]);
            }
            return null;
        }

        private static int BigEndianInt(byte[] d, int i)
        {
            return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
        }
    }

    public class Sprite : Object
    {
        internal Sprite()
        {
            texture = new Texture2D();
            rect = new Rect(0, 0, texture.width, texture.height);
            pixelsPerUnit = 100;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
    }

    public class Font : Object
    {
        internal Font()
        {
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public float length { get; internal set; }

        // Length from a WAV's header (sample frames / sample rate); 0 for other data.
        internal static AudioClip FromWav(byte[] d, string name)
        {
            var clip = new AudioClip { name = name };
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
            {
                return clip;
            }
            int rate = 0, blockAlign = 0;
            for (int pos = 12; pos + 8 <= d.Length; )
            {
                string id = Encoding.ASCII.GetString(d, pos, 4);
                long size = BitConverter.ToUInt32(d, pos + 4);
                if (id == "fmt " && pos + 24 <= d.Length)
                {
                    rate = BitConverter.ToInt32(d, pos + 12);
                    blockAlign = BitConverter.ToUInt16(d, pos + 20);
                }
                else if (id == "data" && rate > 0 && blockAlign > 0)
                {
                    long frames = Math.Min(size, d.Length - pos - 8) / blockAlign;
                    clip.length = (float)frames / rate;
                    break;
                }
                pos += (int)Math.Min(8 + size + (size & 1), int.MaxValue - pos);
            }
            return clip;
        }
    }

    // Playback is a clock advancing by deltaTime x pitch; at the clip's end the source stops at time 0.
    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> s_Playing = new List<AudioSource>();

        static AudioSource()
        {
            Host.BeforeUpdate += Advance;
            Host.Resetting += s_Playing.Clear;
        }

        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Mute;
        [SerializeField] private float m_Pitch = 1;
        private float m_Time;

        public bool isPlaying { get; private set; }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

        // Changing the clip stops the source.
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(m_Clip, value))
                {
                    Stop();
                    m_Clip = value;
                }
            }
        }

        public float time
        {
            get { return m_Time; }
            set
            {
                if (m_Clip != null)
                {
                    m_Time = Mathf.Clamp(value, 0, m_Clip.length);
                }
            }
        }

        // Plays from the current time (so Play after Pause resumes); a playing source restarts.
        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source or one without a clip");
                return;
            }
            if (isPlaying)
            {
                m_Time = 0;
            }
            isPlaying = m_Clip.length > 0;
            if (isPlaying && !s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
        }

        public void Pause()
        {
            isPlaying = false;
            s_Playing.Remove(this);
        }

        public void Stop()
        {
            Pause();
            m_Time = 0;
        }

        private static void Advance()
        {
            foreach (AudioSource s in s_Playing.ToArray())
            {
                if (s == null || !s.isActiveAndEnabled)
                {
                    s.Stop();
                    continue;
                }
                s.m_Time += Time.deltaTime * s.m_Pitch;
                if (s.m_Time >= s.m_Clip.length || s.m_Time < 0)
                {
                    s.Stop();
                }
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// The trigger is ignored here, whereas Unity's Animator sets the named trigger parameter
        /// of its controller.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }

    public sealed class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            Add(fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream");
        }

        private void Add(string name, byte[] value, string fileName, string type)
        {
            m_Names.Add(name);
            m_Values.Add(value);
            m_FileNames.Add(fileName);
            m_Types.Add(type);
        }

        // Url-encoded when every field is text, multipart when binary data was added, as Unity's.
        internal bool multipart { get { return m_FileNames.Exists(f => f != null); } }

        internal string contentType
        {
            get { return multipart ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded"; }
        }

        internal byte[] data
        {
            get
            {
                var s = new MemoryStream();
                Action<string> write = t => { byte[] b = Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); };
                for (int i = 0; i < m_Names.Count; i++)
                {
                    if (!multipart)
                    {
                        write((i > 0 ? "&" : "") + WebUtility.UrlEncode(m_Names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_Values[i])));
                        continue;
                    }
                    write("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Names[i] + "\"");
                    write(m_FileNames[i] == null ? "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n"
                        : "; filename=\"" + m_FileNames[i] + "\"\r\nContent-Type: " + m_Types[i] + "\r\n\r\n");
                    s.Write(m_Values[i], 0, m_Values[i].Length);
                    write("\r\n");
                }
                if (multipart)
                {
                    write("--" + m_Boundary + "--\r\n");
                }
                return s.ToArray();
            }
        }
    }

    // Completes in its constructor: file:// is read from disk, http(s) fetched (POST with a form);
    // on failure error is set and bytes are empty.
    public class WWW : IDisposable
    {
        private static readonly byte[] s_Empty = new byte[0];

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            bytes = s_Empty;
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    bytes = File.ReadAllBytes(FilePath(url));
                }
                else if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
                {
                    bytes = Fetch(url, form);
                }
                else
                {
                    error = "<url> malformed";
                }
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                error = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string url { get; private set; }
        /// <summary>
        /// Always true because the constructor blocks, whereas Unity's WWW reports false until its
        /// download finishes.
        /// </summary>
        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public string text
        {
            get
            {
                string t = Encoding.UTF8.GetString(bytes);
                return t.Length > 0 && t[0] == '\uFEFF' ? t.Substring(1) : t;
            }
        }

        // A new texture each call, sized from the image's header (8x8 for other data).
        public Texture2D texture
        {
            get { return Texture2D.FromImageHeader(bytes) ?? new Texture2D(); }
        }

        public AudioClip audioClip
        {
            get { return GetAudioClip(true, false); }
        }

        /// <summary>
        /// threeD and stream are ignored here, whereas Unity uses them for 3D sound and streaming
        /// playback.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            string path = url.Split('?')[0];
            return AudioClip.FromWav(bytes, Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOf('/') + 1)));
        }

        /// <summary>
        /// Nothing is freed or aborted here, since the download already finished in the
        /// constructor.
        /// </summary>
        public void Dispose()
        {
        }

        // Extra slashes are dropped ("file:///" + "/x"); a drive path ("file:///C:/x") keeps none.
        private static string FilePath(string url)
        {
            string p = url.Substring(5).TrimStart('/');
            return p.Length > 1 && p[1] == ':' ? p : "/" + p;
        }

        private static byte[] Fetch(string url, WWWForm form)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (form != null)
            {
                byte[] body = form.data;
                request.Method = "POST";
                request.ContentType = form.contentType;
                request.ContentLength = body.Length;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var result = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(result);
                return result.ToArray();
            }
        }
    }
}
