/*
 * Static helpers classify a FieldIdentity by scanning its property id/value pairs, upper-casing
 * both sides before comparing them with the constants. A field is TS real-time if a particular
 * flag property is TRUE; which property counts depends on TSAPIRegistryHelper.IsTSAPI7Enabled. A
 * field is core real-time if it has both FIELDAPIFIELD=TRUE and FCAT=10. A field is real-time if
 * it is either TS real-time or core real-time, and static otherwise. A null identity or a null
 * property array matches nothing.
 */
using System;
using Talrotro.Api.FieldsProxy;
using Talrotro.Services.Api.Datamodel;

namespace Talrotro.OfficeTools.TSFieldsSearchTool.MetaData
{
    public class TsapiFieldProperties
    {
        #region constants

        /// <summary>
        /// Ids and values are upper-cased before comparison, so these constants must stay
        /// upper-case; FCATRealTime is compared as text, not as a number.
        /// </summary>
        private const string FieldAPIField = "FIELDAPIFIELD";
        private const string TSEAPIRT = "TSEAPIRT";
        private const string TSAPIRT = "TSAPIRT";
        private const string FCAT = "FCAT";
        private const string FCATRealTime = "10";
        private const string TRUE = "TRUE";

        #endregion

        public static bool IsTsRealTimeField(FieldIdentity fieldIdentity)
        {
            // When the flag is set, the TSEAPIRT property decides; otherwise TSAPIRT does.
            if (TSAPIRegistryHelper.IsTSAPI7Enabled)
            {
                return IsTsRealTimeField7(fieldIdentity);
            }
            else
            {
                return IsTsRealTimeField6(fieldIdentity);
            }
        }

        private static bool IsTsRealTimeField7(FieldIdentity fieldIdentity)
        {
            if (fieldIdentity != null)
            {
                PropertyValue[] props = fieldIdentity.properties;
                if (props != null)
                {
                    foreach (PropertyValue p in props)
                    {
                        // The loop returns on the first match. A matching id with a non-TRUE value
                        // keeps the scan going, so "tseapirt"="true" anywhere in the array is
                        // enough.
                        if (p.id.ToString().ToUpper() == TSEAPIRT &&
                            p.value != null && p.value.ToString().ToUpper() == TRUE)
                            return true;
                    }
                }
            }
            return false;
        }

        private static bool IsTsRealTimeField6(FieldIdentity fieldIdentity)
        {
            if (fieldIdentity != null)
            {
                PropertyValue[] props = fieldIdentity.properties;
                if (props != null)
                {
                    foreach (PropertyValue p in props)
                    {
                        // This is the same scan as above, keyed on TSAPIRT instead.
                        if (p.id.ToString().ToUpper() == TSAPIRT &&
                            p.value != null && p.value.ToString().ToUpper() == TRUE)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This always checks TSAPIRT, whatever the TSAPI7 flag says.
        /// </summary>
        public static bool IsTsStaticField(FieldIdentity fieldIdentity)
        {
            if (fieldIdentity != null)
            {
                PropertyValue[] props = fieldIdentity.properties;
                if (props != null)
                {
                    foreach (PropertyValue p in props)
                    {
                        if (p.id.ToString().ToUpper() == TSAPIRT &&
                            p.value != null && p.value.ToString().ToUpper() == TRUE)
                            return false;
                    }
                }
            }

            // This is reached when no TSAPIRT=TRUE pair exists, including for a null identity or
            // null properties, so such fields count as TS static.
            return true;
        }

        public static bool IsCoreRealTimeField(FieldIdentity fieldIdentity)
        {
            // Both flags build up over the whole loop, so the order of the properties does not
            // matter.
            bool hasFieldAPIField = false;
            bool isRealtimeField = false;

            if (fieldIdentity != null)
            {
                PropertyValue[] props = fieldIdentity.properties;
                if (props != null)
                {
                    foreach (PropertyValue p in props)
                    {
                        // A FIELDAPIFIELD id with a non-TRUE value never falls through to the FCAT
                        // test. {FCAT:"10", FIELDAPIFIELD:"true"} gives true, while {FCAT:"10"}
                        // alone gives false.
                        if (p.id.ToString().ToUpper() == FieldAPIField)
                        {
                            if (p.value != null && p.value.ToString().ToUpper() == TRUE)
                                hasFieldAPIField = true;
                        }
                        else if (p.id.ToString().ToUpper() == FCAT &&
                                p.value != null && p.value.ToString().ToUpper() == FCATRealTime)
                            isRealtimeField = true;
                    }
                }
            }

            //Note, both conditions need to be true
            if (hasFieldAPIField)
            {
                if (isRealtimeField)
                {
                    return true;
                }
            }
            return false;
        }
        // non-ts realtime (on-api), and core realtime are realtime.
        // static are on-API but not core realtime, and off-API
        public static bool IsRealTimeField(FieldIdentity fieldIdentity)
        {
            // The TS check runs first, and the core check runs only if it fails.
            if (IsTsRealTimeField(fieldIdentity) || IsCoreRealTimeField(fieldIdentity))
            {
                return true;
            }
            return false;
        }
        public static bool IsStaticField(FieldIdentity fieldIdentity)
        {
            // A null identity is not real-time, so it counts as static.
            return !IsRealTimeField(fieldIdentity);
        }
    }
}
