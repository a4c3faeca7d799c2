/// <summary>The English home's parent gate ("bố mẹ": parents), as the PanelParentLock prefab holds it.</summary>
public class PanelBoMe : IxtaNix.JalnenixParentGate
{
}
