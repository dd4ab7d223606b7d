using System;

namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// Carries the annotation object an event is about.
    /// </summary>
    public class AnnotationEventArgs : EventArgs
    {
        private AnnotationObject annotationObject;

        public AnnotationEventArgs(AnnotationObject annotationObject)
        {
            this.annotationObject = annotationObject;
        }

        public AnnotationObject Object
        {
            get { return annotationObject; }
        }
    }

    /// <summary>
    /// Carries the ID of a toolbar or menu command; a handler sets Handled to stop the default action.
    /// </summary>
    public class AnnotationCommandEventArgs : EventArgs
    {
        private int commandID;
        private bool handled;

        public AnnotationCommandEventArgs(int commandID)
        {
            this.commandID = commandID;
        }

        public int CommandID
        {
            get { return commandID; }
        }

        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }
    }
}
