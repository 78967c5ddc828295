/*
 * Checks how MatchObject states move as an object, its properties and its property sets are
 * matched to catalogue entries and unmatched again. A matched property turns its parent partly
 * matched, all properties matched turns it matched, and removing one match turns it back. The
 * matches are recorded on both sides. The tests also check that a second match of an already
 * matched object is refused, and that matching an object with a property is refused.
 */
using System;
using LorreVanDialogs;
using Xunit;

namespace LorreVan.Tests
{
	/// <summary>The match states of the matcher's objects as their properties are matched.</summary>
	public class MatchTests
	{
		[Fact]
		public void AnObjectIsPartlyMatchedUntilAllItsPropertiesAreAndBackWhenOneIsUnmatched()
		{
			var wall = new MatchObject<string>("Wall", MatchState.Unmatched, null, "wall");
			var height = wall.Properties.Add("Height");
			var width = wall.Properties.Add("Width");
			var entry = new MatchObject<string>("AxisWall", MatchState.Unmatched, null, "entry");
			var entryHeight = entry.Properties.Add("Height");
			var entryWidth = entry.Properties.Add("Width");

			// Matching the object alone, with none of its properties matched yet, leaves it
			// Unmatched. The link is recorded on the entry as well.
			wall.AddMatchedObject(entry);
			Assert.Equal(MatchState.Unmatched, wall.State);
			Assert.Same(wall, entry.MatchedObjects[0]);

			height.AddMatchedObject(entryHeight);
			Assert.Equal(MatchState.Matched, height.State);
			// One of the two properties is matched, so the wall becomes PartiallyMatchedNode.
			Assert.Equal(MatchState.PartiallyMatchedNode, wall.State);

			width.AddMatchedObject(entryWidth);
			// Both properties are now matched, so the wall is Matched and counts 2 matched
			// properties.
			Assert.Equal(MatchState.Matched, wall.State);
			Assert.Equal(2, wall.MatchedPropertiesCount);

			// Removing the match clears it on both sides and drops the wall back to partly
			// matched.
			width.RemoveMatchedObject(entryWidth);
			Assert.Equal(MatchState.Unmatched, width.State);
			Assert.Equal(MatchState.PartiallyMatchedNode, wall.State);
			Assert.Empty(entryWidth.MatchedObjects);
		}

		[Fact]
		public void APropertySetWhosePropertiesAreAllMatchedIsMatchedAndSoIsItsMatchedObject()
		{
			var wall = new MatchObject<string>("Wall", MatchState.Unmatched, null, "wall");
			// The set is a MatchObject of type PropertySet that holds its own properties. Its
			// FireRating is matched to a property held directly by the entry.
			var set = wall.Properties.Add(new MatchObject<string>("Pset_WallCommon", MatchState.Unmatched, null, "set", MatchObjectType.PropertySet));
			var rating = set.Properties.Add("FireRating");
			var entry = new MatchObject<string>("AxisWall", MatchState.Unmatched, null, "entry");
			var entryRating = entry.Properties.Add("FireRating");

			wall.AddMatchedObject(entry);
			rating.AddMatchedObject(entryRating);
			// The set's only property is matched, so the set is Matched. The set is the wall's
			// only child, so the wall is Matched too.
			Assert.Equal(MatchState.Matched, set.State);
			Assert.Equal(MatchState.Matched, wall.State);
		}

		[Fact]
		public void AnObjectMatchedAfterAllThePropertiesOfItsPropertySetIsMatched()
		{
			var wall = new MatchObject<string>("Wall", MatchState.Unmatched, null, "wall");
			var set = wall.Properties.Add(new MatchObject<string>("Pset_WallCommon", MatchState.Unmatched, null, "set", MatchObjectType.PropertySet));
			var rating = set.Properties.Add("FireRating");
			var loadBearing = set.Properties.Add("LoadBearing");
			var entry = new MatchObject<string>("AxisWall", MatchState.Unmatched, null, "entry");

			// This time the properties are matched before the object. Adding the object's own
			// match afterwards still brings it to Matched.
			rating.AddMatchedObject(entry.Properties.Add("FireRating"));
			loadBearing.AddMatchedObject(entry.Properties.Add("LoadBearing"));
			wall.AddMatchedObject(entry);
			Assert.Equal(MatchState.Matched, wall.State);
		}

		[Fact]
		public void ASecondMatchOfAOneToOneObjectAndAMatchOfAnObjectWithAPropertyAreRefused()
		{
			var wall = new MatchObject<string>("Wall", MatchState.Unmatched, null, "wall");
			wall.AddMatchedObject(new MatchObject<string>("AxisWall", MatchState.Unmatched, null, "a"));
			// The wall already has a match, so a second one throws ApplicationException.
			Assert.Throws<ApplicationException>(() => wall.AddMatchedObject(new MatchObject<string>("Slab", MatchState.Unmatched, null, "b")));

			var door = new MatchObject<string>("Door", MatchState.Unmatched, null, "door");
			var width = new MatchObject<string>("Entry", MatchState.Unmatched, null, "e").Properties.Add("Width");
			// The target here is a property, not an object, so the match is refused.
			Assert.Throws<ApplicationException>(() => door.AddMatchedObject(width));
		}
	}
}
