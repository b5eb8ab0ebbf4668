/*
 * Declares the three I2.Loc contracts for language-source access, parameter values and bundle
 * loading.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public interface ILanguageSource
    {
        LanguageSourceData SourceData { get; set; }
    }


    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public interface IResourceManager_Bundles
    {
        UnityEngine.Object LoadFromBundle(string path, Type assetType);
    }
}
