// values = ResourceData.ResourceType (1 city resource, 2 equipment, 6 war book)
public enum ResourceType
{
    Equipment = 2,
    Logistics = 3,
    Scrap = 4,
}
