using System.Collections.Generic;

namespace RalneRex.Models;

/// <summary>The changes a preset makes to one file in the device's /etc.</summary>
public record FileModification(string FileName, List<FileChange> ChangesCollection);
