// Does the COM client's part: creates the class behind its interface, loads a drawing and prints
// every value the interface gives for it.
using DWGDimensionBlockRelation;

DWGDimBlockRelationInf dwg = new DimensionBlockRelation();
dwg.SetFileInfo(args[0]);
Console.WriteLine($"Scale: {dwg.GetAllScale()}  Units: {dwg.GetUnit()}");

string[] relations = dwg.GetRelations().Split('|', StringSplitOptions.RemoveEmptyEntries);
for (int i = 0; i + 1 < relations.Length; i += 2)
    Console.WriteLine($"Relation {relations[i]} -> {relations[i + 1]} at ({dwg.GetDimPointX(relations[i])}, {dwg.GetDimPointY(relations[i])})");

foreach (string hatch in dwg.GetHatchHandles().Split('|', StringSplitOptions.RemoveEmptyEntries))
    for (int i = 0; i < dwg.GetHatchDataCnt(hatch); i++)
        Console.WriteLine($"Hatch {hatch} loop {i} type {dwg.GetHatchLoopType(hatch, i)}: {string.Join(", ", dwg.GetHatchData(hatch, i))}");

foreach (string reference in dwg.GetHasClipBlockRefHandles().Split('|', StringSplitOptions.RemoveEmptyEntries))
    Console.WriteLine($"Clipped {reference}: {string.Join(", ", dwg.GetClipPtsDataByHandle(reference))}");

Console.WriteLine($"HasTZProxyEntity: {dwg.HasTZProxyEntity()}  GetDWGStatus: {dwg.GetDWGStatus()}");
