/*
 * Contract for looking up a parameter's string value by the parameter's name.
 */
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue( string Param );
    }
}
