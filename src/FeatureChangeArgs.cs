/*
 * Carries a feature type in a change message: the feature ID is fixed when the object is built,
 * and MsgID always reports the change message ID.
 */
using System;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Messaging;

internal class FeatureChangeArgs : EventArgs, IGenericArgs, IChangeFeatureArgs
{
    private Brimeto.SCS900.FeatureSet.FEATURE_TYPE m_featureID;

    public FeatureChangeArgs(Brimeto.SCS900.FeatureSet.FEATURE_TYPE featureID)
    {
        m_featureID = featureID;
    }

    public Brimeto.SCS900.FeatureSet.FEATURE_TYPE FeatureID
    {
        get { return m_featureID; }
    }

    public Brimeto.SCS900.Framework.Messaging.FEATURE_MSG_ID MsgID
    {
        // This is a constant, so every instance marks itself as a change message whatever its
        // feature.
        get { return Brimeto.SCS900.Framework.Messaging.FEATURE_MSG_ID.FEATURE_MSG_CHANGE; }
    }
}
