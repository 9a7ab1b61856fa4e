// Stand-in for the host tool's ChromatixFramework library, namespace ChromatixCommon: the tuning
// data tree, the value store, status messages and images, with only the members that the module
// and the other stand-ins call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace ChromatixCommon
{
    /// <summary>
    /// A node of the tuning data: a named value with named children. A module parameter holds its
    /// "core" parameter, and the core parameter holds the trigger regions.
    /// </summary>
    public class Parameter : INotifyPropertyChanged
    {
        public delegate void ArrayCountChangedEventHandler(object sender, Parameter parameter, int index, bool add);

        public event ArrayCountChangedEventHandler ArrayCountChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        private static UInt32 s_lastID;
        private readonly List<Parameter> m_children = new List<Parameter>();
        private readonly List<Parameter> m_regions = new List<Parameter>();
        private Parameter m_parent;
        private double m_value;

        public Parameter(string name, double value = 0)
        {
            ID = ++s_lastID;
            Name = name;
            m_value = value;
        }

        public UInt32 ID { get; }
        public string Name { get; }
        /// <summary>The version of the tuning data, on a module parameter.</summary>
        public Version Version { get; set; }
        public IEnumerable<Parameter> Children => m_children;

        public double Value
        {
            get { return m_value; }
            set
            {
                if (m_value != value)
                {
                    m_value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                }
            }
        }

        /// <summary>The position of a trigger region among its core parameter's regions, else -1.</summary>
        public int TriggerIndex => m_parent == null ? -1 : m_parent.m_regions.IndexOf(this);
        public Parameter CoreParameter => GetChild("core");
        public Parameter ReserveParameter => GetChild("reserve");
        /// <summary>The trigger regions of a core parameter, or of a module parameter's core.</summary>
        public Parameter[] TriggerRegions => (CoreParameter ?? this).m_regions.ToArray();

        public Parameter GetChild(string name) => m_children.Find(child => child.Name == name);

        public Parameter Add(params Parameter[] children)
        {
            m_children.AddRange(children);
            return this;
        }

        public void AddTriggerRegion(Parameter region)
        {
            region.m_parent = this;
            m_regions.Add(region);
            ArrayCountChanged?.Invoke(this, region, m_regions.Count - 1, true);
        }

        public void RemoveTriggerRegion(int index)
        {
            Parameter region = m_regions[index];
            m_regions.RemoveAt(index);
            region.m_parent = null;
            ArrayCountChanged?.Invoke(this, region, index, false);
        }

        /// <summary>A copy with new IDs, such as a new trigger region made from an existing one.</summary>
        public Parameter Clone() => new Parameter(Name, m_value).Add(m_children.Select(child => child.Clone()).ToArray());
    }

    public interface IValueStore
    {
        void SetValue<T>(object owner, object context, string moduleName, string setName, string key, T value);
        /// <summary>Returns defaultValue when nothing of type T is stored under the key.</summary>
        T GetValue<T>(object owner, object context, string moduleName, string setName, string key, T defaultValue);
    }

    /// <summary>An IValueStore held in memory, keyed by all five names.</summary>
    public class ValueStore : IValueStore
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        private static string Key(object owner, object context, string moduleName, string setName, string key) =>
            string.Join("/", owner, context, moduleName, setName, key);

        public void SetValue<T>(object owner, object context, string moduleName, string setName, string key, T value)
        {
            m_values[Key(owner, context, moduleName, setName, key)] = value;
        }

        public T GetValue<T>(object owner, object context, string moduleName, string setName, string key, T defaultValue)
        {
            return m_values.TryGetValue(Key(owner, context, moduleName, setName, key), out object value) && value is T stored
                ? stored : defaultValue;
        }
    }

    /// <summary>The host's status line: every message is traced and handed to MessageLogged.</summary>
    public static class StatusManager
    {
        public static event Action<string> MessageLogged;

        public static void Log(string message)
        {
            Trace.WriteLine(message);
            MessageLogged?.Invoke(message);
        }

        public static void UpdateProgress(string message) => Log(message);
    }

    public class XMLValue
    {
    }

    public enum IProgressMessageType { Error }

    public interface IProgress
    {
        void UpdateProgress(string message, IProgressMessageType type);
    }

    public enum ImageFileFormat { RAW16 }

    public enum ImageType { Raw10 }

    public enum ImageMarkerType { None }

    public class SensorData : ICloneable
    {
        public int BPP { get; set; }
        public int Blacklevel { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>An image as four planes, R, G, B and W, at a bit depth, with a chart's Macbeth marks.</summary>
    public class ChromatixImageData
    {
        public ChromatixImageData(int width, int height, int bpp)
        {
            Width = width;
            Height = height;
            BPP = bpp;
            Planes = Enumerable.Range(0, 4).Select(plane => new int[width * height]).ToArray();
        }

        public int Width { get; }
        public int Height { get; }
        public int BPP { get; set; }
        public int[][] Planes { get; }
        public Rect[] Macbeth { get; set; }
    }

    public class ChromatixImage
    {
        public ChromatixImage(ChromatixImageData data)
        {
            First = data;
        }

        public ChromatixImageData First { get; }

        public ChromatixImageData GetFirstChromatixImageData() => First;

        /// <summary>Rescales every pixel value from the image's bit depth to bpp.</summary>
        public void ConvertToBPP(ushort bpp)
        {
            double scale = Math.Pow(2, bpp - First.BPP);
            foreach (int[] plane in First.Planes)
            {
                for (int i = 0; i < plane.Length; i++)
                    plane[i] = (int)Math.Round(plane[i] * scale);
            }
            First.BPP = bpp;
        }

        /// <summary>
        /// Reads an image file of whole numbers: width, height and bit depth; the number of Macbeth
        /// marks and x, y, width and height for each; then R, G, B and W for each pixel, row by row.
        /// </summary>
        public static ChromatixImage Load(string path)
        {
            int[] v = File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            int k = 0;
            ChromatixImageData data = new ChromatixImageData(v[k++], v[k++], v[k++]);
            data.Macbeth = new Rect[v[k++]];
            for (int m = 0; m < data.Macbeth.Length; m++, k += 4)
                data.Macbeth[m] = new Rect(v[k], v[k + 1], v[k + 2], v[k + 3]);
            for (int p = 0; p < data.Width * data.Height; p++)
            {
                foreach (int[] plane in data.Planes)
                    plane[p] = v[k++];
            }
            return new ChromatixImage(data);
        }
    }

    /// <summary>The average of each channel over the pixels inside a rect.</summary>
    public class ImageProperties
    {
        public ImageProperties(ChromatixImageData data, Rect rect)
        {
            double[] sums = new double[4];
            int count = 0;
            for (int y = (int)rect.Top; y < (int)rect.Bottom; y++)
            {
                for (int x = (int)rect.Left; x < (int)rect.Right; x++, count++)
                {
                    for (int c = 0; c < 4; c++)
                        sums[c] += data.Planes[c][y * data.Width + x];
                }
            }
            RAverage = sums[0] / count;
            GAverage = sums[1] / count;
            BAverage = sums[2] / count;
            WAverage = sums[3] / count;
        }

        public double RAverage { get; }
        public double GAverage { get; }
        public double BAverage { get; }
        public double WAverage { get; }
    }
}
