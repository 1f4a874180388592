/*
 * Defines a manifest as a version string plus a list of remote files, each with path, size and
 * hash.
 */
using System.Collections.Generic;

namespace L2Launcher {
    public class RemoteFile { public string Path; public long Size; public string Hash; }
    public class Manifest { public string Version = ""; public List<RemoteFile> Files = new List<RemoteFile>(); }
}
