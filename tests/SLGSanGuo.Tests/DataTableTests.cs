/*
 * Checks that the data tables, filled with rows and then given OnAfterDeserialize as the loader
 * does, build their keyed dictionaries and derived fields. Building levels gather their numbered
 * cost pairs into a list. Resource rows turn a "min-max" or single-number pickup text into a range
 * and leave empty cost slots out. A malformed range makes OnAfterDeserialize throw. Each test
 * fills list by hand, calls OnAfterDeserialize once, then reads dict.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using Xunit;

namespace SLGSanGuo.Tests
{
    // The tables as DataManager receives them: a list filled from the bundle, then OnAfterDeserialize.
    public class DataTableTests
    {
        [Fact]
        public void BuildingLevelTableIsKeyedByLevelWithItsCostList()
        {
            var table = new BuildingLevelDatas
            {
                list = new List<BuildingLevelData>
                {
                    new BuildingLevelData { Level = 1, ConsumeResource1 = 2, ConsumeResourceCount1 = 100 },
                    new BuildingLevelData { Level = 2, ConsumeResource1 = 2, ConsumeResourceCount1 = 250, ConsumeResource3 = 3, ConsumeResourceCount3 = 40 },
                }
            };

            table.OnAfterDeserialize();

            // The keys follow the rows' Level values, in list order.
            Assert.Equal(new[] { 1, 2 }, table.dict.Keys);
            var costs = table.dict[2].ConsumeResourceList;
            Assert.Equal(2, costs.Count);
            // Cost pairs come out in slot order; slot 2 is unset here, so slot 3's pair lands at
            // index 1.
            Assert.Equal((2, 250), (costs[0].d1, costs[0].d2));
            Assert.Equal((3, 40), (costs[1].d1, costs[1].d2));
        }

        [Fact]
        public void ResourceRowParsesItsPickupRangeAndSkipsEmptyCosts()
        {
            var table = new ResourceDatas
            {
                list = new List<ResourceData>
                {
                    new ResourceData { ID = 1, PickupNum = "3-8", ConsumeResource2 = 4, ConsumeResourceCount2 = 2 },
                    new ResourceData { ID = 2, PickupNum = "5" },
                }
            };

            table.OnAfterDeserialize();

            Assert.Equal((3, 8), (table.dict[1].PickupNumRange.min, table.dict[1].PickupNumRange.max));
            // A text with no dash gives a range whose min and max are both that number.
            Assert.Equal((5, 5), (table.dict[2].PickupNumRange.min, table.dict[2].PickupNumRange.max));
            Assert.Single(table.dict[1].ConsumeResourceList);
            Assert.Equal(4, table.dict[1].ConsumeResourceList[0].d1);
            // A row with no costs gets an empty list, not null.
            Assert.Empty(table.dict[2].ConsumeResourceList);
        }

        [Fact]
        public void ResourceRowWithABadPickupRangeIsRefused()
        {
            var table = new ResourceDatas { list = new List<ResourceData> { new ResourceData { ID = 1, PickupNum = "3-x" } } };

            // The part after the dash is not a number, so the whole table load fails instead of
            // dropping the row.
            Assert.Throws<FormatException>(() => table.OnAfterDeserialize());
        }
    }
}
