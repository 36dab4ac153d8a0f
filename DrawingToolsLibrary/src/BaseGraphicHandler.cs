/*
 * Holds the drawing container for a graphic handler. The constructor calls virtual
 * CreateContainer, which does nothing here, so a derived handler must set _container.
 * GraphicHandlerFactory picks the WinForms or the WPF handler.
 */
using System;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Handles the graphic usage of the library (class member of the library).
    /// </summary>
    public class BaseGraphicHandler
    {
        protected IContainer _container;

        public IContainer iContainer
        {
            get
            {
                return _container;
            }
        }

        /// <summary>
        /// The virtual CreateContainer runs before any derived constructor body, so an override
        /// must not depend on fields set there.
        /// </summary>
        public BaseGraphicHandler(Object ContainerSource)
        {
            CreateContainer(ContainerSource);
        }

        protected virtual void CreateContainer(Object ContainerSource)
        {
        }

        /// <summary>
        /// Requires a derived CreateContainer to have set _container.
        /// </summary>
        public void ClearAll()
        {
            _container.ClearAll();
        }
    }

    public static class GraphicHandlerFactory
    {
        public static IGraphicHandler CreateGraphicHandler(bool IsWinForms, object ContainerSource)
        {
            if (IsWinForms)
                return new WinFormsGraphicHandler(ContainerSource);
            else
                return new WPFGraphicHandler(ContainerSource);
        }
    }
}
