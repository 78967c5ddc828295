/*
 * Holds five explication display options as bits of one RoomsExplicationFlags value, and every
 * boolean property reads or sets one bit of that shared field. The same field is saved in two
 * ways: as a Base64 string of its four bytes, and as an int under "Flags" in McRegStorage
 * "RoomsExplication". Loading in either way builds a new instance through the constructor. On
 * failure the loaders return null and the writers fall silent.
 */
using Renlelia.Settings;
using System;

namespace Pelvira.Architecture.Commands
{
		[Serializable]
		internal sealed class RoomsExplicationSettings
		{
				//{ Settings properties:

				public bool DisplayApartmentArea
				{
						get
						{
								// This is true only when the headings bit is also set. With only
								// DisplayApartmentArea set, the getter returns false, while the
								// setter changes just the area bit.
								const RoomsExplicationFlags displayApartmentAreaFlags = RoomsExplicationFlags.DisplayApartmentHeadings | RoomsExplicationFlags.DisplayApartmentArea;
								return displayApartmentAreaFlags == (_flags & displayApartmentAreaFlags);
						}
						set
						{
								_flags = value
										? _flags | RoomsExplicationFlags.DisplayApartmentArea
										: _flags & ~RoomsExplicationFlags.DisplayApartmentArea;
						}
				}

				public bool DisplayApartmentHeadings
				{
						get
						{
								return 0 != (RoomsExplicationFlags.DisplayApartmentHeadings & _flags);
						}
						set
						{
								_flags = value
										? _flags | RoomsExplicationFlags.DisplayApartmentHeadings
										: _flags & ~RoomsExplicationFlags.DisplayApartmentHeadings;
						}
				}

				public bool DisplayCategory
				{
						get
						{
								return 0 != (RoomsExplicationFlags.DisplayCategory & _flags);
						}
						set
						{
								_flags = value
										? _flags | RoomsExplicationFlags.DisplayCategory
										: _flags & ~RoomsExplicationFlags.DisplayCategory;
						}
				}

				public bool DisplayStoreyHeadings
				{
						get
						{
								return 0 != (RoomsExplicationFlags.DisplayStoreyHeadings & _flags);
						}
						set
						{
								_flags = value
										? _flags | RoomsExplicationFlags.DisplayStoreyHeadings
										: _flags & ~RoomsExplicationFlags.DisplayStoreyHeadings;
						}
				}

				public bool ExcludeWallFinishing
				{
						get
						{
								return 0 != (RoomsExplicationFlags.ExcludeWallFinishing & _flags);
						}
						set
						{
								_flags = value
										? _flags | RoomsExplicationFlags.ExcludeWallFinishing
										: _flags & ~RoomsExplicationFlags.ExcludeWallFinishing;
						}
				}

				//} Settings properties.

				//{ Base64 String conversionss:

				public static RoomsExplicationSettings FromBase64String(string base64String)
				{
						try
						{
								var asBytes = Convert.FromBase64String(base64String);
								// Takes the first four bytes in BitConverter's machine byte order
								// and ignores any extra bytes. Shorter input, invalid Base64 or a
								// null string (which throws and is caught) gives null.
								if (asBytes.Length >= sizeof(int))
								{
										return new RoomsExplicationSettings((RoomsExplicationFlags)BitConverter.ToInt32(asBytes, 0));
								}
						}
						catch
						{
						}

						return null;
				}

				public string ToBase64String()
				{
						try
						{
								// Writes the four bytes that FromBase64String reads back.
								return Convert.ToBase64String(BitConverter.GetBytes((int)_flags));
						}
						catch
						{
						}

						return string.Empty;
				}

				//} Base64 String conversionss.

				//{ Default settings storage:

				public static RoomsExplicationSettings Load()
				{
						try
						{
								var storage = new McRegStorage("RoomsExplication");
								// Only a boxed int is accepted. A missing value, another type or a
								// storage exception all lead to null.
								if (storage.TryGetValue("Flags", out object flagsObj) && flagsObj is int)
								{
										return new RoomsExplicationSettings((RoomsExplicationFlags)(int)flagsObj);
								}
						}
						catch
						{
						}

						return null;
				}

				public void Save()
				{
						try
						{
								var storage = new McRegStorage("RoomsExplication");
								// Write failures are swallowed, so callers get no sign that the
								// value was not stored.
								storage["Flags"] = (int)_flags;
						}
						catch
						{
						}
				}

				//} Default settings storage.

				//{ Implementation:

				private RoomsExplicationFlags _flags;

				public RoomsExplicationSettings(RoomsExplicationFlags flags)
				{
						_flags = flags;
				}

				//} Implementation.
		} //class RoomsExplicationSettings.
} //namespace Pelvira.Architecture.Commands.
