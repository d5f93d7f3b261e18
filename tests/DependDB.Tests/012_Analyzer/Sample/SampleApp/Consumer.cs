// Inheritance:SampleLib.BaseService Implementation:SampleLib.IWorker AttributeUsage:SampleLib.MarkAttribute AttributeParameter:SampleLib.Widget FieldDefinition:SampleLib.Widget EventDefinition:SampleLib.Handler
using System;
using System.Collections.Generic;
using SampleLib;

// The analyzer tests' input: a comment lists the dependencies (type:referenced type) expected on its line; those
// found where no line is known carry line 1.
namespace SampleApp
{
    [Mark(typeof(Widget))]
    public class Consumer : BaseService, IWorker
    {
        public Widget Field;
        public event Handler Changed;
        public Point Position { get; set; } // PropertyDefinition:SampleLib.Point
        public Widget this[Point key] { get { return null; } } // PropertyDefinition:SampleLib.Widget PropertyParameterDefinition:SampleLib.Point
        public override void Run() { } // MemberOverride:SampleLib.BaseService
        public void Work() { } // MemberImplementation:SampleLib.IWorker

        public Widget Make(Point point) { // MethodParameter:SampleLib.Point MethodReturnType:SampleLib.Widget FieldAccess:SampleLib.BaseService StaticFieldAccess:SampleLib.BaseService
            var widget = new Widget(); // Instantiation:SampleLib.Widget LocalVariableDefinition:SampleLib.Widget
            var widgets = new List<Widget>(); // UsesIndirect:SampleLib.Widget
            var array = new Widget[2]; // Instantiation:SampleLib.Widget
            var origin = new Point(); // Instantiation:SampleLib.Point LocalVariableDefinition:SampleLib.Point
            object any = widget;
            var cast = (Widget)any; // Cast:SampleLib.Widget
            var worker = any as IWorker; // IsInst:SampleLib.IWorker
            var type = typeof(Widget); // TypeOf:SampleLib.Widget
            new BaseService().Do(); // Instantiation:SampleLib.BaseService StaticMethodCall:SampleLib.BaseService
            BaseService.Log("made"); // StaticMethodCall:SampleLib.BaseService
            Value = BaseService.Counter;
            try {
                Run(); // MethodCall:SampleLib.BaseService
            } catch (LibException) { // CatchException:SampleLib.LibException
            }
            return widget;
        }

        public Widget Lookup(Repository<Widget> repository) { // MethodParameter:SampleLib.Repository<T> UsesIndirect:SampleLib.Widget
            return repository.Get(null); // MethodCall:SampleLib.Repository<T>
        }

        public void Constrain<T>() where T : Widget { } // GenericParameterConstraint:SampleLib.Widget
    }

    public class Special : Consumer
    {
    }
}
