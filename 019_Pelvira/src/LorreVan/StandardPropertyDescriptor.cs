/*
 * Holds a standard property's name, display name, description and unit text. The unit is built
 * from the model on the first read of Unit and then cached, and the flag prevents rebuilding it
 * later. An empty unit string leaves Unit null.
 */
using LorreVan.Units;

namespace LorreVan
{
  internal class StandardPropertyDescriptor
  {
    private string _unitString;
    private bool _bUnitIsInitialized;
    private UnitOfMeasure _unit;
    private Model _model;

    public StandardPropertyDescriptor(Model model, string unitString, string name, string displayName, string description)
    {
      _model = model;
      _unitString = unitString;
      Name = name;
      DisplayName = displayName;
      Description = description;
    }

    public UnitOfMeasure Unit
    {
      get
      {
        if (!_bUnitIsInitialized)
        {
          if (_unitString.Length != 0)
          {
            _unit = new UnitOfMeasure(_model, _unitString);
          }

          _bUnitIsInitialized = true;
        }

        return _unit;
      }
    }

    public string Name { get; private set; }

    public string DisplayName { get; private set; }

    public string Description { get; private set; }
  }
}
