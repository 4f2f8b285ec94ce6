/*
 * Models a region of interest as a set of 0-based sensor grid points, with union, overlap, 1-based
 * frame conversion and XML persistence. Point2 is an immutable point with value equality.
 * SpatialRoi compares as a set, so regions with the same points are equal in any order.
 * MergedSpatialRoi unions other regions into itself, keeps each one by id, and writes and reads
 * them as nested SpatialRoi elements.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using Branelor.DataStream;

namespace Branelor.CMOS.Base
{
  [Serializable]
  public struct Point2
  {
    public Point2(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X { get; }
    public int Y { get; }

    public override int GetHashCode()
    {
      unchecked
      {
        // Unchecked, so large values wrap instead of throwing. For the point (1, 2) it gives (391
        // + 1) * 23 + 2 = 9018.
        return (17 * 23 + X.GetHashCode()) * 23 + Y.GetHashCode();
      }
    }

    public bool Equals(Point2 other)
    {
      return (X.Equals(other.X) && Y.Equals(other.Y));
    }

    public override bool Equals(Object obj)
    {
      return (obj is Point2) && Equals((Point2)obj);
    }
  }

  [Serializable]
  public class SpatialRoi
  {
    public int SensorCount { get { return sensors.Count; } }

    protected HashSet<Point2> sensors = new HashSet<Point2>();
    protected string name = "SpatialRoi";
    public SpatialRoi() { }
    public SpatialRoi(IEnumerable<Point2> sensors)
    {
      this.sensors = new HashSet<Point2>(sensors);
    }

    /// <summary>
    /// Returns the live set rather than a copy, so changes made through it change this region.
    /// </summary>
    public HashSet<Point2> GetSensors()
    {
      return sensors;
    }

    public HashSet<Point2> GetSensors1Based()
    {
      // Shifts each point by one into a new set, so (0, 4) becomes (1, 5); the stored points stay
      // 0-based.
      return new HashSet<Point2>(sensors.Select(x => new Point2(x.X + 1, x.Y + 1)));
    }

    public void Add(Point2 sensor)
    {
      sensors.Add(sensor);
    }

    public static SpatialRoi Merge(SpatialRoi first, SpatialRoi second)
    {
      return new SpatialRoi(first.GetSensors().Union(second.GetSensors()));
    }

    public double GetOverlap(SpatialRoi other)
    {
      var otherSensors = other.GetSensors();

      // Overlap is the number of shared points divided by the size of the smaller region. Regions
      // of 4 and 2 points sharing 1 point give 0.5, and an empty region on either side gives 0.
      int smallerRoiCount = Math.Min(this.sensors.Count, otherSensors.Count);
      if (smallerRoiCount == 0) return 0.0;

      int intersectionCount;
      if (this.sensors.Count > otherSensors.Count)
      {
        intersectionCount = this.sensors.Intersect(otherSensors).Count();
      }
      else
      {
        intersectionCount = otherSensors.Intersect(this.sensors).Count();
      }
      return (double) intersectionCount/smallerRoiCount;
    }

    public Frame GetMinimalFrameAroundRoi()
    {
      Frame f = new Frame();
      if (sensors.Count > 0)
      {
        // Edges are 1-based: the points (0, 2) and (3, 5) give Left 1, Top 3, Right 4, Bottom 6.
        // With no points, the frame stays as newly constructed.
        f.Left = sensors.Min(x => x.X) + 1;
        f.Top = sensors.Min(x => x.Y) + 1;
        f.Right = sensors.Max(x => x.X) + 1;
        f.Bottom = sensors.Max(x => x.Y) + 1;
      }
      return f;
    }

    public bool IsContainedInFrame(Frame frame)
    {
      // An empty region counts as contained in any frame. Otherwise the bounding box, shifted to
      // 1-based, must lie within the frame's edges.
      return sensors.Count == 0
          || (frame.Left <= sensors.Min(x => x.X) + 1
           && frame.Top <= sensors.Min(x => x.Y) + 1
           && frame.Right >= sensors.Max(x => x.X) + 1
           && frame.Bottom >= sensors.Max(x => x.Y) + 1);
    }

    public SpatialRoi GetRoiInFrame(Frame frame)
    {
      // Tests containment with 1-based coordinates but keeps the matching points 0-based.
      return new SpatialRoi(sensors.Where(x => frame.Containes(x.X + 1, x.Y + 1)));
    }

    public Dictionary<int, HashSet<Point2>> GetSensorsPerRoi1Based(Dictionary<int, Frame> sensorRois)
    {
      var roiSensorsList = new Dictionary<int, HashSet<Point2>>();
      foreach (var sensorRoi in sensorRois)
      {
        // Gives one entry per frame key. A point that lies inside several frames appears under
        // each of them.
        roiSensorsList.Add(sensorRoi.Key, GetRoiInFrame(sensorRoi.Value).GetSensors1Based());
      }
      return roiSensorsList;
    }

    public virtual void Write(XmlWriter writer)
    {
      writer.WriteStartElement("SpatialRoi");
      writer.WriteAttributeString("Count", sensors.Count.ToString());
      foreach (var sensor in sensors)
      {
        writer.WriteStartElement("Sensor");
        writer.WriteAttributeString("X", sensor.X.ToString());
        writer.WriteAttributeString("Y", sensor.Y.ToString());
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    public virtual void Read(XmlReader reader)
    {
      // IsStartElement moves to the next content node, which must carry this region's name. Count
      // sets how many Sensor elements are read, with other nodes skipped, so it must match the
      // children. A self-closing element returns early because it has no end tag to seek.
      reader.IsStartElement();
      if (name != reader.Name) { throw new FieldAccessException("Cannot read SpatialRoi from settings file."); }
      int count = int.Parse(reader.GetAttribute("Count"));
      sensors.Clear();
      if (reader.IsEmptyElement) return;
      for (int i = 0; i < count; i++)
      {
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            if ("Sensor" == reader.Name)
            {
              int x = int.Parse(reader.GetAttribute("X"));
              int y = int.Parse(reader.GetAttribute("Y"));
              sensors.Add(new Point2(x,y));
              break;
            }
          }
        }
      }

      // Leaves the reader on this region's end tag, so the caller can continue with the next
      // sibling.
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.EndElement)
        {
          if (reader.Name == name) break;
        }
      }
    }

    public override bool Equals(Object obj)
    {
      if (obj == null) { return false; }
      if (this == obj) { return true; }
      SpatialRoi other = obj as SpatialRoi;
      if (other == null) { return false; }
      return Equals(other);
    }

    private bool Equals(SpatialRoi other)
    {
      // Equal counts, plus every point of this set found in the other, means the two sets are
      // equal.
      if (this.sensors.Count != other.SensorCount) { return false; }
      var otherSensors = other.GetSensors();
      foreach (var sensor in this.sensors)
      {
        if(!otherSensors.Contains(sensor)) { return false; }
      }
      return true;
    }

    public override int GetHashCode()
    {
      if (sensors == null)
      {
        return 0;
      }
      else
      {
        // Summing the point hashes makes the result independent of set order, which matches the
        // set equality.
        int hash = 0;
        foreach (var sensor in sensors)
        {
          unchecked { hash += sensor.GetHashCode(); }
        }
        return hash;
      }
    }
  }

  public class MergedSpatialRoi : SpatialRoi
  {
    public Dictionary<int, SpatialRoi> ContainedRois { get; }

    public MergedSpatialRoi()
    {
      name = "MergedSpatialRoi";
      ContainedRois = new Dictionary<int, SpatialRoi>();
    }

    public void MergeWith(int id, SpatialRoi roi)
    {
      // The union keeps any points from a region stored earlier under the same id, while the
      // dictionary entry for that id is replaced.
      sensors.UnionWith(roi.GetSensors());
      ContainedRois[id] = roi;
    }

    public override void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);

      writer.WriteAttributeString("Count", sensors.Count.ToString());
      foreach (var sensor in sensors)
      {
        writer.WriteStartElement("Sensor");
        writer.WriteAttributeString("X", sensor.X.ToString());
        writer.WriteAttributeString("Y", sensor.Y.ToString());
        writer.WriteEndElement();
      }

      // Each ContainedRoi child, tagged with its Index, wraps a complete SpatialRoi element.
      writer.WriteStartElement("ContainedRois");
      writer.WriteAttributeString("Count", ContainedRois.Count.ToString());
      foreach (var containedRoi in ContainedRois)
      {
        writer.WriteStartElement("ContainedRoi");
        writer.WriteAttributeString("Index", containedRoi.Key.ToString());
        containedRoi.Value.Write(writer);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    public override void Read(XmlReader reader)
    {
      reader.IsStartElement();
      if (name != reader.Name) { throw new FieldAccessException("Cannot read MergedSpatialRoi from settings file."); }
      int count = int.Parse(reader.GetAttribute("Count"));
      sensors.Clear();
      for (int i = 0; i < count; i++)
      {
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            if ("Sensor" == reader.Name)
            {
              int x = int.Parse(reader.GetAttribute("X"));
              int y = int.Parse(reader.GetAttribute("Y"));
              sensors.Add(new Point2(x, y));
              break;
            }
          }
        }
      }

      // Moves past the last Sensor. IsStartElement then moves on to the next content node, which
      // must be ContainedRois, or the read throws.
      reader.Read();
      reader.IsStartElement();
      if ("ContainedRois" != reader.Name) { throw new FieldAccessException("Cannot read MergedSpatialRoi from settings file."); }

      count = int.Parse(reader.GetAttribute("Count"));
      ContainedRois.Clear();
      for (int i = 0; i < count; i++)
      {
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            if ("ContainedRoi" == reader.Name)
            {
              int key = int.Parse(reader.GetAttribute("Index"));
              SpatialRoi roi = new SpatialRoi();
              // Steps from ContainedRoi onto its inner SpatialRoi element, which roi.Read consumes
              // up to that element's end tag.
              reader.Read();
              roi.Read(reader);
              ContainedRois.Add(key, roi);
              break;
            }
          }
        }
      }

      // Passes the ContainedRoi and ContainedRois end tags until this element's own end tag.
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.EndElement)
        {
          if (reader.Name == name) break;
        }
      }
    }
  }
}
