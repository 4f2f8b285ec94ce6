using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Branelor.WebUpdate
{
  /// <summary>
  /// One version the update server offers.
  /// </summary>
  public class VersionInfo
  {
    public enum enUpdateLevel { Standard, Force }

    public Version Version { get; set; }
    public enUpdateLevel UpdateLevel { get; set; }
    public string DownloadAddress { get; set; }
  }

  /// <summary>
  /// The versions of a program that are newer than the running one.
  /// Update info file: &lt;UpdateInfo&gt;&lt;Software Name=".."&gt;&lt;Version Number="1.2.0" Level="Standard" File=".."/&gt;...
  /// </summary>
  public class UpdateInfo
  {
    readonly List<VersionInfo> newerVersions = new List<VersionInfo>();

    public UpdateInfo(XmlDocument doc, string address, SoftwareName.enSoftwareName softwareName, Version currentVersion)
    {
      foreach (XmlElement version in doc.SelectNodes("/UpdateInfo/Software[@Name='" + softwareName + "']/Version"))
      {
        var info = new VersionInfo
        {
          Version = new Version(version.GetAttribute("Number")),
          UpdateLevel = (VersionInfo.enUpdateLevel)Enum.Parse(typeof(VersionInfo.enUpdateLevel), version.GetAttribute("Level")),
          DownloadAddress = new Uri(new Uri(address), version.GetAttribute("File")).AbsoluteUri
        };
        if (info.Version > currentVersion)
          newerVersions.Add(info);
      }
    }

    public bool HasNewerVersion()
    {
      return newerVersions.Count > 0;
    }

    public VersionInfo NewestVersion
    {
      get { return newerVersions.OrderBy(v => v.Version).LastOrDefault(); }
    }

    public VersionInfo.enUpdateLevel GetHighestUpdateLevel()
    {
      return newerVersions.Max(v => v.UpdateLevel);
    }
  }
}
