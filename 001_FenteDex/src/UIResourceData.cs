/*
 * Download record of one UI window or icon atlas: its own bundle (path and size) and the bundles
 * it depends on. Read from the UI resource list with JsonMapper.
 */
using System.Collections.Generic;

public class UIResourceData
{
    public ResourceData mPanelData = new ResourceData();
    public List<ResourceData> mDependence = new List<ResourceData>();
}
