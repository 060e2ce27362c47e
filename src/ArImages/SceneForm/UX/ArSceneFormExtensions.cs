/*
 * Finds, by reflection on the builder's Java class, the public two-argument setSource method that
 * takes a Context and then either a Callable or a Uri.
 */
using System;
using System.Linq;
using Google.AR.Sceneform.Rendering;
using Java.Lang.Reflect;

namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    public static class ArSceneFormExtensions
    {
        public static Method FindSetSourceMethod(
            this ModelRenderable.Builder builder,
            bool isGlbFile = false)
        {
            // Returns null when no overload matches; SingleOrDefault throws if more than one
            // matches.
            return Java.Lang.Class.FromType(builder.GetType())
                .GetMethods()
                .SingleOrDefault(x => x != null &&
                                      x.Name == "setSource" &&
                                      x.ParameterCount == 2 &&
                                      x.GetParameterTypes().Length == 2 &&
                                      x.GetParameterTypes()[0].TypeName == "android.content.Context" &&
                                      x.GetParameterTypes()[1].TypeName == (isGlbFile
                                          ? "java.util.concurrent.Callable"
                                          : "android.net.Uri"));
        }
    }
}
