/*
 * Holds one interoperability setup entry: its standard, an optional bridge configuration id, an
 * optional link to an InteroperabilityConnection, and the operation types it serves.
 * OperationTypesString stores those types as comma-separated integers. OperationTypes converts
 * that text to an enum array on first read, keeps the array, and rewrites the text on every
 * assignment.
 */
using BradeRio;
using BradeRio.Utilities;
using GaltaTia.Enums;
using GaltaTia.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyviVia.AdditionalModels
{
    public class InteroperabilityConfiguration : BaseModel, IValneviaInteroperabilityConfiguration
    {
        private const char _separator = ',';

        #region Properties


        public int? BridgeConfigurationId { get; set; }
        public InteroperabilityStandard InteroperabilityStandard { get; set; }
        public string OperationTypesString { get; set; }
        private OperationType[] _operationTypes;
        public OperationType[] OperationTypes
        {
            get
            {
                if(_operationTypes == null)
                {
                    try
                    {
                        // Each comma-separated piece is parsed as an int and converted to
                        // OperationType, so "1,4" gives two entries. An empty or non-numeric
                        // piece, as in "" or "1,x", makes int.Parse throw.
                        _operationTypes = OperationTypesString.Split(_separator).ToList().ConvertAll(s => int.Parse(s)).ConvertAll(s => EnumUtility<OperationType>.FromInt(s).GetValueOrDefault()).ToArray();
                    }
                    catch
                    {
                        // Any exception, including one from a null OperationTypesString, leaves an
                        // empty array, which is kept like a parsed result.
                        _operationTypes = new OperationType[] { };
                    }
                }
                return _operationTypes;
            }
            set
            {
                _operationTypes = value;
                // Writes the numeric values joined by commas, so the stored text matches the
                // array.
                OperationTypesString = string.Join(_separator.ToString(), _operationTypes.Cast<int>());
            }
        }
        public virtual InteroperabilityConnection InteroperabilityConnection { get; set; }

        public int? InteroperabilityConnectionId { get; set; }

        #endregion
    }
}
